/*
 * Supplies the parts that the process layer needs for a dynamic case schema. These are a flow
 * schema generator bound to the schema given to the constructor, and an element factory for a
 * given process.
 */
namespace Norlelia.Core.DcmProcess
{
	using Norlelia.Core.Process;

	#region Class:DcmSchemaDependencyFactory

	internal class DcmSchemaDependencyFactory : BaseProcessSchemaDependencyFactory<DcmSchema>
	{
		#region Constructors: Public

		public DcmSchemaDependencyFactory(DcmSchema dcmSchema) {
			Schema = dcmSchema;
		}

		#endregion

		#region Properties: Public
		
		/// <summary>
		/// <see cref="DcmSchemaDependencyFactory.FlowSchemaGenerator"/>
		/// </summary>
		public override IFlowSchemaGenerator FlowSchemaGenerator {
			get {
				// Every read of this property builds a new generator, and each one always works
				// over the schema stored by the constructor.
				return new DcmFlowSchemaGenerator(Schema);
			}
		}

		#endregion

		#region Methods: Public
		
		/// <summary>
		/// <see cref="BaseProcessSchemaDependencyFactory{DcmSchema}.CreateProcessElementFactory"/>
		/// </summary>
		public override IProcessElementFactory CreateProcessElementFactory(ProcessComponentSet process) {
			return new DcmProcessElementFactory(process);
		}

		#endregion
	}

	#endregion
}
