namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core.DcmProcess;

	/// <summary>
	/// <see cref="SetEnabledDcmSchemaRequest"/> contract.
	/// </summary>
	[DataContract]
	public class SetEnabledDcmSchemaRequest : IReturn<SchemaDesignerResponse>
	{
		#region Properties: Public

		/// <summary>
		/// Schema UId`s collection for changed enabled state.
		/// </summary>
		[DataMember(Name = "items")]
		public List<string> Items { get; set; }

		/// <summary>
		/// Enabled flag.
		/// </summary>
		[DataMember(Name = "enabled")]
		public bool Enabled { get; set; }

		#endregion
	}
}
