/*
 * Base for validation rules over one process schema type: the constructor stores the schema once,
 * and each subclass implements Validate against that schema and returns its result.
 */
namespace Norlelia.Core.Process
{

	#region Class: ProcessSchemaValidationRule

	internal abstract class ProcessSchemaValidationRule<TSchema> : IProcessSchemaValidationRule
		where TSchema : BaseProcessSchema	{

		#region Constructor: Protected

		protected ProcessSchemaValidationRule(TSchema schema) {
			Schema = schema;
		}

		#endregion

		#region Properties: Protected

		protected TSchema Schema {
			get;
			private set;
		}

		#endregion

		#region Methods: Public

		public abstract IProcessValidationResult Validate();

		#endregion

	}

	#endregion

}
