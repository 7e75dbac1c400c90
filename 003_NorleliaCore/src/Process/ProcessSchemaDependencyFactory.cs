namespace Norlelia.Core.Process
{

	#region Class: ProcessSchemaDependencyFactory

	/// <summary>
	/// Creates the flow schema generator and the element factory of a business process schema.
	/// </summary>
	internal class ProcessSchemaDependencyFactory : BaseProcessSchemaDependencyFactory<ProcessSchema>
	{

		#region Constructors: Public

		public ProcessSchemaDependencyFactory(ProcessSchema processSchema) {
			Schema = processSchema;
		}

		#endregion

		#region Properties: Public

		public override IFlowSchemaGenerator FlowSchemaGenerator {
			get {
				return new FlowSchemaGenerator(Schema);
			}
		}

		#endregion

		#region Methods: Public

		public override IProcessElementFactory CreateProcessElementFactory(ProcessComponentSet process) {
			return new ProcessElementFactory(process, FlowSchemaGenerator);
		}

		#endregion

	}

	#endregion

}
