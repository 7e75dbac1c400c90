namespace Norlelia.Core.Process {

	#region Class: BaseProcessSchemaSimpleValidationRule

	/// <summary>
	/// Base validation rule of a process schema.
	/// </summary>
	/// <typeparam name="TSchema">Type of the validated schema.</typeparam>
	internal abstract class BaseProcessSchemaSimpleValidationRule<TSchema> : IProcessSchemaValidationRule
			where TSchema : BaseProcessSchema {

		#region Constructors: Protected

		/// <summary>
		/// Creates an instance of the rule for the schema.
		/// </summary>
		/// <param name="schema">Validated schema.</param>
		protected BaseProcessSchemaSimpleValidationRule(TSchema schema) {
			// The schema is not null-checked here.
			Schema = schema;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Validated schema.
		/// </summary>
		protected TSchema Schema {
			// Set once in the constructor and fixed for the lifetime of the rule.
			get;
			private set;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Validates the schema.
		/// </summary>
		/// <returns>Validation result.</returns>
		public abstract IProcessValidationResult Validate();

		#endregion

	}

	#endregion

}
