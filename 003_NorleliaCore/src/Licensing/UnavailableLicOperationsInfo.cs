namespace Norlelia.Core.Licensing
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Names of the licensed operations that the current user may not perform.
	/// </summary>
	[DataContract]
	public class UnavailableLicOperationsInfo
	{

		#region Properties: Public

		[DataMember(Name = "operations")]
		public List<string> Operations { get; set; } = new List<string>();

		#endregion

	}
}
