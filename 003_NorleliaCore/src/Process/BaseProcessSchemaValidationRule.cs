namespace Norlelia.Core.Process {

	#region Class: BaseProcessSchemaValidationRule

	/// <summary>
	/// Base validation rule of a process schema that uses the user connection.
	/// </summary>
	/// <typeparam name="TSchema">Type of the validated schema.</typeparam>
	internal abstract class BaseProcessSchemaValidationRule<TSchema> : BaseProcessSchemaSimpleValidationRule<TSchema>
			where TSchema : BaseProcessSchema {

		#region Constructors: Protected

		/// <summary>
		/// Creates an instance of the rule for the schema.
		/// </summary>
		/// <param name="schema">Validated schema.</param>
		/// <param name="userConnection">User connection.</param>
		protected BaseProcessSchemaValidationRule(TSchema schema, UserConnection userConnection)
				: base(schema) {
			// The user connection is not null-checked here.
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// User connection.
		/// </summary>
		protected UserConnection UserConnection {
			// Set once in the constructor for use by derived rules.
			get;
			private set;
		}

		#endregion

	}

	#endregion

}
