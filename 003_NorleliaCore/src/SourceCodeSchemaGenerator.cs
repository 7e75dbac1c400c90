/*
 * Emits C# for a source code schema as a class with several parts. Its constructor takes the
 * manager and a source schema. A protected InitializeProperties method restores the identity
 * fields and holds the body as an embedded byte-array literal. Localizable string initializers and
 * a public parent-UId method complete the class. A second source record carries the raw schema
 * body under the resource name plus the configured output extension.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Norlelia.Core.CodeGeneration;
using Norlelia.Core.Configuration;
using Norlelia.Core.Entities;

namespace Norlelia.Core
{
	#region Class: SourceCodeSchemaGenerator

	/// <summary>
	/// Provides functionality to generate source code schemas.
	/// </summary>
	public class SourceCodeSchemaGenerator : SchemaCodeGenerator<SourceCodeSchema>
	{

		#region Constructors: Public

		public SourceCodeSchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		#endregion

		#region Methods: Protected

		protected override void WriteSchemaClassBody(GeneratorContext context,
			SchemaCodeGeneratorResource<SourceCodeSchema> resource, GeneratorTokenVisibility sourceVisibility) {
			SourceCodeSchema schema = resource.Item;
			// A null Body is replaced on the schema itself, not just locally, before it is
			// encoded.
			if (schema.Body == null) {
				schema.Body = string.Empty;
			}
			Collection<CodeGenerator.BaseMethodCollectionItem> methodParams =
				new Collection<CodeGenerator.BaseMethodCollectionItem>() {
					new CodeGenerator.BaseMethodCollectionItem("SourceCodeSchemaManager sourceCodeSchemaManager", true,
							"sourceCodeSchemaManager", new Collection<string>()), 
						new CodeGenerator.BaseMethodCollectionItem(resource.SchemaName + " source", true, " source")
				};
			// The constructor is written first, ahead of every other class member.
			WriteConstructorCollection(context, resource.SchemaName, GeneratorTokenVisibility.Public, methodParams);
			string bodyByteString = GeneratorUtilities.GetByteArrayStringForCodeGeneration(schema.Body);

			// Each entry becomes one generated statement. Name is placed between quotes as it is,
			// while the identifier values go through GenerateValue.
			var methodBodyTemplate = new Collection<string> {
				string.Format("UId = {0};", GeneratorUtilities.GenerateValue(schema.UId)),
				string.Format("Name = \"{0}\";", schema.Name),
				string.Format("ParentSchemaUId = {0};", GeneratorUtilities.GenerateValue(schema.ParentSchemaUId)),
				string.Format("CreatedInPackageId = {0};",
					GeneratorUtilities.GenerateValue(schema.CreatedInPackageId)),
				"ZipBody = " + bodyByteString + ";"
			};
			var methodCollection = new Collection<CodeGenerator.MethodCollectionItem>();
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("InitializeProperties", true, string.Empty, true,
							string.Empty, methodBodyTemplate));
			// The localizable values are initialized before the initializer methods are built from
			// them.
			schema.InitializeLocalizableValues();
			AddInitializeSchemaLocalizableStringsMethods(schema, methodCollection);
			// Protected methods are written before public ones, so InitializeProperties and the
			// string initializers come before the parent-UId method in the output.
			WriteMethodCollection(context, GeneratorTokenVisibility.Protected, methodCollection);
			var publicMethodCollection = new Collection<CodeGenerator.MethodCollectionItem>();
			AddGetParentRealUIdsMethod(publicMethodCollection, schema.RealUId);
			WriteMethodCollection(context, GeneratorTokenVisibility.Public, publicMethodCollection);
		}

		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection,
			SourceCodeSchema schema) {
			commonUsingCollection.Add("System");
			commonUsingCollection.Add("System.Collections.Generic");
			commonUsingCollection.Add("System.Collections.ObjectModel");
			commonUsingCollection.Add("System.Globalization");
			commonUsingCollection.Add("Norlelia.Common");
			commonUsingCollection.Add("Norlelia.Core");
			commonUsingCollection.Add("Norlelia.Core.Configuration");
		}

		protected override void GenerateSchemaSource(
			SchemaCodeGeneratorResource<SourceCodeSchema> resource, EntityCollection sourceCollection,
			string sourceFileName = null) {
			// The passed file name is ignored, and the resource name plus "Schema" is always used;
			// for example, "Foo" gives "FooSchema".
			base.GenerateSchemaSource(resource, sourceCollection, resource.Name + "Schema");
		}

		protected override void GenerateAdditionalSources(SchemaCodeGeneratorResource<SourceCodeSchema> resource,
			EntityCollection sources) {
			SourceCodeSchema jsSchema = resource.Item;
			string name = resource.Name + SchemaSourceConfiguration.OutputExtension;
			SysSchemaSource sysSchemaSource = CreateSysSchemaSource(resource);
			sysSchemaSource.Name = name;
			using (MemoryStream sourceStream = new MemoryStream()) {
				// The writer encodes UTF-8 into the memory stream. Its Flush must happen before
				// SetStreamValue reads the stream, because written text may still sit in the
				// writer's buffer.
				using (var streamWriter = new StreamWriter(sourceStream, Encoding.UTF8)) {
					var sourceContext = new GeneratorContext(streamWriter);
					sourceContext.WriteLine(jsSchema.Body);
					sourceContext.CloseOpenedTokens(0);
					sourceContext.Writer.Flush();
					sysSchemaSource.SetStreamValue("Source", sourceStream);
					sourceStream.Flush();
				}
			}
			sources.Add(sysSchemaSource);
		}

		#endregion

	}

	#endregion
}
