namespace Norlelia.Core.CodeGeneration
{
	using System.Collections.ObjectModel;
	using System.CodeDom;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Core.DB;

	/// <summary>
	/// Represents client units code generator.
	/// </summary>
	public class ClientUnitSchemaGenerator : SchemaCodeGenerator<ClientUnitSchema>
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientUnitSchemaGenerator"/> class.
		/// </summary>
		/// <param name="userConnection">User connection parameters.</param>
		/// <param name="namespaceName">Name of the target namespace.</param>
		public ClientUnitSchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		/// <summary>
		/// Specifies all using (<c>import</c> in Visual Basic) for generated code.
		/// </summary>
		/// <param name="commonUsingCollection">Source code using directives.</param>
		/// <param name="schema">Source code schema.</param>
		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection,
				ClientUnitSchema schema) {
		}

		/// <summary>
		/// Generate inner source code.
		/// </summary>
		/// <param name="context">Code generator context.</param>
		/// <param name="resource">Code generator resource.</param>
		/// <param name="sourceVisibility">Source code visibility which will be generated.</param>
		protected override void WriteSchemaClassBody(GeneratorContext context,
				SchemaCodeGeneratorResource<ClientUnitSchema> resource, GeneratorTokenVisibility sourceVisibility) {}

		/// <summary>
		/// Prepares the data source for the <see cref="ClientUnitSchema"/> object that contains the sources.
		/// </summary>
		/// <param name="resource">Code generator resource.</param>
		/// <returns>
		/// Returns the data source for the <see cref="ClientUnitSchema"/> object that contains the sources.
		/// </returns>
		public override EntityCollection GenerateSources(SchemaCodeGeneratorResource<ClientUnitSchema> resource) {
			// The collection is empty and only bound to the source table schema; no source rows
			// are produced here.
			var schemaSourceSchema = new SysSchemaSourceSchema(UserConnection.EntitySchemaManager);
			return new EntityCollection(UserConnection, schemaSourceSchema);
		}
	}
}
