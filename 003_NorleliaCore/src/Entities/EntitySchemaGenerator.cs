/*
 * Writes the C# source of a schema class: first a public constructor taking the entity schema
 * manager, then protected InitializeProperties and InitializeColumns methods. InitializeProperties
 * sets the schema's UId, Name and ParentSchemaUId. InitializeColumns holds one Columns.Add
 * statement per column whose UId is not found among the parent schema's columns.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Core.CodeGeneration;

	#region Class: EntitySchemaGenerator

	/// <summary>
	/// Generates the C# class of an entity schema: a class "{Name}Schema" derived from the parent schema's
	/// class that sets the schema properties and adds the schema's own columns.
	/// </summary>
	public class EntitySchemaGenerator : SchemaCodeGenerator<EntitySchema>
	{

		#region Constructors: Public

		public EntitySchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Builds the body lines of InitializeColumns, with several lines per own column, in the
		/// schema's column order.
		/// </summary>
		private static Collection<string> GetColumnLines(EntitySchema schema) {
			var lines = new Collection<string>();
			EntitySchema parentSchema = schema.ParentSchema;
			foreach (EntitySchemaColumn column in schema.Columns) {
				// Columns of the parent schema are added by the parent class's InitializeColumns.
				if (parentSchema != null && parentSchema.Columns.FindByUId(column.UId) != null) {
					continue;
				}
				// The doubled brace is string.Format escaping and yields a single "{". For
				// example, a column of type Integer opens with "Columns.Add(new
				// EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {".
				lines.Add(string.Format(
					"Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName(\"{0}\")) {{",
					column.DataValueType.Name));
				// Guid.Empty means the column references no schema, so no ReferenceSchemaUId
				// initializer is written.
				if (column.ReferenceSchemaUId != Guid.Empty) {
					lines.Add("\tReferenceSchemaUId = " + GeneratorUtilities.GenerateValue(column.ReferenceSchemaUId) + ",");
				}
				lines.Add("\tUId = " + GeneratorUtilities.GenerateValue(column.UId) + ",");
				// Name is the last initializer and has no trailing comma, so any new property line
				// must go before it.
				lines.Add("\tName = \"" + column.Name + "\"");
				lines.Add("});");
			}
			return lines;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Emits a constructor taking the entity schema manager, then the InitializeProperties and
		/// InitializeColumns overrides.
		/// </summary>
		protected override void WriteSchemaClassBody(GeneratorContext context,
				SchemaCodeGeneratorResource<EntitySchema> resource, GeneratorTokenVisibility sourceVisibility) {
			EntitySchema schema = resource.Item;
			var constructors = new Collection<CodeGenerator.BaseMethodCollectionItem> {
				new CodeGenerator.BaseMethodCollectionItem("EntitySchemaManager entitySchemaManager", true,
					"entitySchemaManager", new Collection<string>())
			};
			WriteConstructorCollection(context, resource.SchemaName, GeneratorTokenVisibility.Public, constructors);
			// The identifier values are rendered by GeneratorUtilities.GenerateValue, while the
			// Name text is placed between quotes as given.
			var propertyLines = new Collection<string> {
				string.Format("UId = {0};", GeneratorUtilities.GenerateValue(schema.UId)),
				string.Format("Name = \"{0}\";", schema.Name),
				string.Format("ParentSchemaUId = {0};", GeneratorUtilities.GenerateValue(schema.ParentSchemaUId))
			};
			var methods = new Collection<CodeGenerator.MethodCollectionItem> {
				new CodeGenerator.MethodCollectionItem("InitializeProperties", true, string.Empty, true, string.Empty,
					propertyLines),
				new CodeGenerator.MethodCollectionItem("InitializeColumns", true, string.Empty, true, string.Empty,
					GetColumnLines(schema))
			};
			WriteMethodCollection(context, GeneratorTokenVisibility.Protected, methods);
		}

		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection,
				EntitySchema schema) {
			// These become using directives of the generated class, whose constructor names
			// EntitySchemaManager, a type declared in Norlelia.Core.Entities.
			commonUsingCollection.Add("System");
			commonUsingCollection.Add("Norlelia.Common");
			commonUsingCollection.Add("Norlelia.Core");
			commonUsingCollection.Add("Norlelia.Core.Entities");
		}

		#endregion

	}

	#endregion

}
