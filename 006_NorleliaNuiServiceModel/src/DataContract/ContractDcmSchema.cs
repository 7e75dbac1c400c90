/*
 * Binds the shared process schema contract to DcmSchema.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Norlelia.Core.DcmProcess;

	/// <summary>
	/// <see cref="DcmSchema"/> contract.
	/// </summary>
	[DataContract]
	public class ContractDcmSchema : ContractBaseProcessSchema<DcmSchema>
	{
		#region Constructors: Public

		/// <summary>
		/// Leaves every inherited property at its default.
		/// </summary>
		public ContractDcmSchema() { }

		/// <summary>
		/// All copying from the schema is done by the base constructors.
		/// </summary>
		public ContractDcmSchema(DcmSchema schema) : base(schema) { }

		#endregion
	}

}
