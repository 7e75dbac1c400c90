/*
 * Reports the database and configuration assembly ping results and an optional message.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[DataContract]
	public class HealthCheckResponse
	{
		/// <summary>
		/// Nullable, so null is told apart from false. It is emitted even when null.
		/// </summary>
		[DataMember(Name = "IsDbPingSuccessfull")]
		public bool? IsDbPingSuccessfull { get; set; }

		/// <summary>
		/// Omitted when null. The wire name differs from the property name.
		/// </summary>
		[DataMember(Name = "IsConfAssemblyPingSuccessfull", EmitDefaultValue = false)]
		public bool? IsConfigurationAssemblyPingSuccessfull { get; set; }

		[DataMember(Name = "Message", EmitDefaultValue = false)]
		public string Message { get; set; }

	}

}
