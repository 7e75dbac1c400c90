using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	/// <summary>
	/// Telephony config response
	/// </summary>
	[DataContract]
	public class TelephonyConfigResponse
	{
		/// <summary>
		/// Connection configuration
		/// </summary>
		[DataMember(Name = "connectionConfig")]
		public string ConnectionConfig { get; set; }

		/// <summary>
		/// Message server address
		/// </summary>
		[DataMember(Name = "msgServerAddress")]
		public string MsgServerAddress { get; set; }

		/// <summary>
		/// Assembly name
		/// </summary>
		[DataMember(Name = "assemblyName")]
		public string AssemblyName { get; set; }
	}
}
