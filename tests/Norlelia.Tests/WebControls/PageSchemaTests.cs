/*
 * Saves a page schema holding a button and a text edit through the page schema manager and reads
 * it back after clearing the cache, checking that each control returns as its own type. It then
 * parses the schema's stored C# source and checks the generated class and the order in which its
 * controls are created. Finally it writes that code to a temporary folder and compiles it against
 * every loaded assembly that has a file. The finally block removes the schema and its package and
 * clears the cache, and a second test checks that an unknown control type name throws
 * ItemNotFoundException.
 */
namespace Norlelia.Tests.WebControls
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages;
	using Norlelia.Tests.Nui;
	using Norlelia.UI.WebControls;
	using Norlelia.UI.WebControls.Controls;
	using Xunit;
	using CodeCompiler = Norlelia.Core.CodeGeneration.CodeCompiler;

	/// <summary>
	/// A page schema through the program's PageSchemaManager and the control types that WebApp/Web.config configures:
	/// saved, read back and generated to its control class, which CodeCompiler compiles.
	/// </summary>
	public class PageSchemaTests
	{
		private static PageSchemaManager Manager =>
			(PageSchemaManager)NuiApp.UserConnection.GetSchemaManager("PageSchemaManager");

		[Fact]
		public void SavedPageWithButtonAndTextEditIsReadBackGeneratedAndCompiled() {
			PageSchemaManager manager = Manager;
			string name = "UsrPage" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			var schema = new PageSchema(manager) { UId = Guid.NewGuid(), Name = name };
			schema.Controls.Add(new Button { Name = "SaveButton", UId = Guid.NewGuid() });
			schema.Controls.Add(new TextEdit { Name = "NameEdit", UId = Guid.NewGuid() });
			var item = (ISchemaManagerItem<PageSchema>)manager.CreateSchema(name, null, NuiApp.UserConnection,
				schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			try {
				Assert.True(manager.SaveSchema(item, NuiApp.UserConnection, false, false));
				manager.ClearItems(null, EventArgs.Empty);

				PageSchema read = manager.GetInstanceByName(name);
				Assert.IsType<Button>(read.FindPageControlByName("SaveButton"));
				Assert.IsType<TextEdit>(read.FindPageControlByName("NameEdit"));

				// GetSchemaSources returns the schema's stored sources, and the one named after
				// the schema plus ".cs" is parsed into the final code.
				EntityCollection sources = manager.GetSchemaSources(schema.UId, Guid.Empty, NuiApp.UserConnection,
					out string error);
				string code = SchemaCodeParser.Parse(NuiApp.UserConnection, new SchemaDescriptor(schema.UId, name),
					new MemoryStream(sources.Cast<SysSchemaSource>().Single(source => source.Name == name + ".cs")
						.GetBytesValue("Source")));
				Assert.Contains("public class " + name + "Schema : Norlelia.UI.WebControls.PageSchema", code);
				Assert.Contains("Controls.AddAt(0, CreateSaveButton());", code);
				// Controls are created by index in the order they were added: SaveButton at 0,
				// NameEdit at 1.
				Assert.Contains("Controls.AddAt(1, CreateNameEdit());", code);
				string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name)).FullName,
					name + ".cs");
				File.WriteAllText(path, code);
				// Dynamic assemblies have no file to reference. Grouping by simple name keeps only
				// the first assembly of each name, so every name gets one reference.
				var references = new CodeCompilerReferenceCollection(AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).GroupBy(a => a.GetName().Name)
					.Select(g => new CodeCompilerReference(g.First().Location)));
				CompilerResults results = new CodeCompiler().CompileSourceFiles(
					new AssemblyName(name) { Version = new Version(1, 0, 0, 0) }, new Collection<string> { path },
					references, Path.ChangeExtension(path, ".dll"), 1);
				Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
			} finally {
				NuiApp.RemoveSchema(schema.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void UnknownControlTypeNameAnswersTheCodesError() {
			Assert.Throws<ItemNotFoundException>(() =>
				Manager.PageSchemaControlTypeManager.GetInstanceByName("NoSuchControl"));
		}
	}
}
