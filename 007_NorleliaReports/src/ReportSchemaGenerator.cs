/*
 * Emits the C# source of a generated report class from a ReportSchema. WriteSchemaClassBody writes
 * two constructors, a public InitializeProperties method that restores the schema's identifiers
 * and body, and the localizable-string initializers. It then writes a private parent-UId method
 * and appends the stored report body text verbatim. Generating code also refreshes the schema's
 * own localizable strings as a side effect.
 */
namespace Norlelia.Reports
{
	#region Using:

	using System.Collections.ObjectModel;

	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using CodeGenerator = Norlelia.Core.CodeGeneration.CodeGenerator;

	#endregion

	#region Class: ReportSchemaGenerator

	/// <summary>
	/// Represents report schema generator.
	/// </summary>
	public class ReportSchemaGenerator : SchemaCodeGenerator<ReportSchema>
	{
		#region Fields: Private

		private CompressionUtilities _compressor;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportSchemaGenerator"/> class.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="namespaceName">Target namespace.</param>
		public ReportSchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		#endregion

		#region Properties: Public

		public CompressionUtilities Compressor {
			get {
				// Created lazily on first access and reused afterwards.
				return _compressor ?? (_compressor = new CompressionUtilities());
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// These namespaces appear as usings in every generated report file, whatever the schema
		/// holds.
		/// </summary>
		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection,
				ReportSchema schema) {
			commonUsingCollection.Add("System");
			commonUsingCollection.Add("System.Collections.ObjectModel");
			commonUsingCollection.Add("System.Globalization");
			commonUsingCollection.Add("Norlelia.Common");
			commonUsingCollection.Add("Norlelia.Core");
			commonUsingCollection.Add("Norlelia.Reports");
			commonUsingCollection.Add("Norlelia.Core.Configuration");
			commonUsingCollection.Add("Newtonsoft.Json");
			commonUsingCollection.Add("Newtonsoft.Json.Linq");
		}

		protected override void WriteSchemaClassBody(GeneratorContext context,
				SchemaCodeGeneratorResource<ReportSchema> resource,
				GeneratorTokenVisibility sourceVisibility) {
			ReportSchema schema = resource.Item;
			// One constructor takes the manager and one copies a source instance, each passing its
			// argument to the base constructor.
			WriteConstructorCollection(context, resource.SchemaName, GeneratorTokenVisibility.Private, new Collection<Core.CodeGeneration.CodeGenerator.BaseMethodCollectionItem> {
				new Norlelia.Core.CodeGeneration.CodeGenerator.BaseMethodCollectionItem("ReportSchemaManager reportSchemaManager", true, "reportSchemaManager", new Collection<string>()),
				new Norlelia.Core.CodeGeneration.CodeGenerator.BaseMethodCollectionItem(resource.SchemaName + " source", true, " source")
			});
			var initializeMethods = new Collection<Core.CodeGeneration.CodeGenerator.MethodCollectionItem>();
			var initializePropertiesMethodBodyCollection = new Collection<string> {
				string.Format("UId = {0};", GeneratorUtilities.GenerateValue(schema.UId)),
				string.Format("Name = \"{0}\";", resource.Name),
				string.Format("ParentSchemaUId = {0};", GeneratorUtilities.GenerateValue(schema.ParentSchemaUId)),
				string.Format("CreatedInPackageId = {0};", GeneratorUtilities.GenerateValue(schema.CreatedInPackageId))
			};
			// The literal produced here is assigned to ZipBody in the generated code, and
			// ReportSchema's setter unzips and UTF-8 decodes it back into Body.
			string body = GeneratorUtilities.GetByteArrayStringForCodeGeneration(schema.Body);
			initializePropertiesMethodBodyCollection.Add(("ZipBody = " + body) + ";");
			initializeMethods.Add(new Core.CodeGeneration.CodeGenerator.MethodCollectionItem("InitializeProperties", true,
					string.Empty, true, string.Empty, initializePropertiesMethodBodyCollection));
			// Both refresh steps must run before the strings are written below.
			// InitializeReportLocalizableValues parses control texts out of Body and adds, renames
			// or removes entries in LocalizableStrings, so the schema itself is changed.
			schema.InitializeLocalizableValues();
			schema.InitializeReportLocalizableValues();
			AddInitializeSchemaLocalizableStringsMethods(schema, initializeMethods);
			WriteMethodCollection(context, GeneratorTokenVisibility.Public, initializeMethods);

			var customMethods = new Collection<Core.CodeGeneration.CodeGenerator.MethodCollectionItem>();
			AddGetParentRealUIdsMethod(customMethods, schema.RealUId);
			WriteMethodCollection(context, GeneratorTokenVisibility.Private, customMethods);
			WriteClassRegion(context, schema.Name, GeneratorTokenVisibility.Private);
			// The schema body follows unchanged, so the control assignments that FindControls
			// scans become part of the generated class.
			WriteLine(context, GetExcludeDocumentationSection()[0]);
			WriteLine(context, schema.Body);
		}

		#endregion
	}

	#endregion
}
