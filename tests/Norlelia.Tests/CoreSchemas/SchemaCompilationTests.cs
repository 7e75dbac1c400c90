namespace Norlelia.Tests.CoreSchemas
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
	using Norlelia.Core.DB;
	using CodeCompiler = Norlelia.Core.CodeGeneration.CodeCompiler;
	using Xunit;

	/// <summary>
	/// A source code schema saved through the program's manager, generated to C# and compiled for real with its body
	/// by <see cref="CodeCompiler"/>; a body with a syntax error comes back as compiler errors.
	/// </summary>
	[Collection(CoreSchemasApp.DatabaseCollection)]
	public class SchemaCompilationTests
	{
		/// <summary>
		/// A fresh directory per call keeps the sources and DLLs of different tests apart; it is
		/// not deleted afterwards.
		/// </summary>
		private static string CreateWorkingDirectory() {
			string path = Path.Combine(Path.GetTempPath(), "norlelia-core-schemas-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Writes each source to its own file and compiles all of them into one DLL. The first file
		/// is assemblyName.cs and the rest are numbered, for example "X.cs", "X.1.cs" and "X.2.cs"
		/// for three sources, because Count is read before each Add.
		/// </summary>
		private static CompilerResults Compile(string directory, string assemblyName, string source,
				params string[] moreSources) {
			var sourcePaths = new Collection<string>();
			foreach (string text in new[] { source }.Concat(moreSources)) {
				string sourcePath = Path.Combine(directory, assemblyName + (sourcePaths.Count == 0 ? "" : "." + sourcePaths.Count)
					+ ".cs");
				File.WriteAllText(sourcePath, text);
				sourcePaths.Add(sourcePath);
			}
			var references = new CodeCompilerReferenceCollection();
			// The paths come from assemblies already loaded by the test, so the compiled code
			// binds to the same Norlelia.Common and Norlelia.Core that the test later loads it
			// beside.
			references.Add("System", typeof(Uri).Assembly.Location);
			references.Add("Norlelia.Common", typeof(LocalizableString).Assembly.Location);
			references.Add("Norlelia.Core", typeof(Schema).Assembly.Location);
			return new CodeCompiler().CompileSourceFiles(new AssemblyName(assemblyName) { Version = new Version(1, 0, 0, 0) },
				sourcePaths, references, Path.Combine(directory, assemblyName + ".dll"), 2);
		}

		/// <summary>
		/// Saves a source code schema with the body in a new package of the workspace through the program's manager
		/// (UserConnection.SourceCodeSchemaManager), runs the action with the schema read back from the database (its
		/// body read back too), then removes it.
		/// </summary>
		private static void WithSavedSourceCodeSchema(string name, string body, Action<SourceCodeSchema> action) {
			UserConnection userConnection = CoreSchemasApp.UserConnection;
			SourceCodeSchemaManager manager = userConnection.SourceCodeSchemaManager;
			Guid packageId = Guid.NewGuid(), packageUId = Guid.NewGuid(), uid = Guid.NewGuid();
			// The package row must exist in the connection's workspace before saving, because the
			// schema is tied to it through PackageUId.
			new Insert(userConnection).Into("SysPackage").Set("Id", Column.Parameter(packageId))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(name + "Package"))
				.Set("SysWorkspaceId", Column.Parameter(userConnection.AppConnection.WorkspaceId)).Execute();
			try {
				var item = (ISchemaManagerItem<SourceCodeSchema>)manager.CreateSchema(name, null, userConnection, uid,
					true);
				item.PackageUId = packageUId;
				item.Instance.Body = body;
				// SaveSchema returns false on failure, so the save is asserted before anything is
				// read back.
				Assert.True(manager.SaveSchema(item, userConnection, true, false));
				// Clearing the manager drops the in-memory item, so GetInstanceByUId must load the
				// schema and its body from the database.
				manager.Clear();
				action(manager.GetInstanceByUId(uid));
			} finally {
				// Deletes dependents first: schema content is found through a sub-select on the
				// package's schemas, then the schemas go, then the package itself.
				new Delete(userConnection).From("SysSchemaContent").Where("SysSchemaId").In(new Select(userConnection)
					.Column("Id").From("SysSchema").Where("SysPackageId").IsEqual(Column.Parameter(packageId)) as Select)
					.Execute();
				new Delete(userConnection).From("SysSchema").Where("SysPackageId").IsEqual(Column.Parameter(packageId))
					.Execute();
				new Delete(userConnection).From("SysPackage").Where("Id").IsEqual(Column.Parameter(packageId)).Execute();
				// Clearing again keeps the removed schema from being served to later tests out of
				// the manager.
				manager.Clear();
			}
		}

		private static string GenerateSchemaSource(SourceCodeSchema schema) {
			// The generated class derives from Norlelia.Core.SourceCode, named through ParentName
			// and ParentFullName.
			var resource = new SchemaCodeGeneratorResource<SourceCodeSchema> {
				Item = schema,
				Name = schema.Name,
				ParentName = "SourceCode",
				ParentFullName = "Norlelia.Core.SourceCode"
			};
			var generator = new SourceCodeSchemaGenerator(null, "Norlelia.Configuration");
			using (var writer = new StringWriter()) {
				// The generator writes only the schema class, so the namespace and the usings its
				// code needs are written around it here.
				writer.WriteLine("namespace Norlelia.Configuration {");
				writer.WriteLine("using System; using System.Collections.Generic; using System.Collections.ObjectModel;");
				writer.WriteLine("using Norlelia.Common; using Norlelia.Core;");
				var context = new GeneratorContext(writer);
				generator.WriteSchemaSourceInContext(resource, context, GeneratorTokenVisibility.Public);
				// Closes the tokens the generator left open, before the namespace's own brace is
				// written.
				context.CloseOpenedTokens(0);
				writer.WriteLine("}");
				return writer.ToString();
			}
		}

		[Fact]
		public void SavedSourceCodeSchemaCompilesToAnAssemblyWithTheSchemaClassAndItsBody() {
			WithSavedSourceCodeSchema("UsrGreeting",
				"namespace Norlelia.Configuration { public static class UsrGreeting { public static string Say() { return \"hi\"; } } }",
				schema => {
					// The generated schema class and the saved body are compiled as two files into
					// one assembly.
					CompilerResults results = Compile(CreateWorkingDirectory(), "UsrGreetingSchema",
						GenerateSchemaSource(schema), schema.Body);

					// On failure the compiler output becomes the assertion message.
					Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output));
					Assembly assembly = Assembly.LoadFrom(results.PathToAssembly);
					// The generated class is named after the schema with "Schema" appended, here
					// UsrGreetingSchema.
					Type schemaType = assembly.GetType("Norlelia.Configuration.UsrGreetingSchema", true);
					Assert.True(typeof(SourceCodeSchema).IsAssignableFrom(schemaType));
					Assert.Equal("hi", assembly.GetType("Norlelia.Configuration.UsrGreeting", true).GetMethod("Say")
						.Invoke(null, null));
				});
		}

		[Fact]
		public void CompiledWorkspaceAssemblyIsLoadedByInitializeWorkspace() {
			// Built in memory only and never saved; its generated source alone is compiled.
			var schema = new SourceCodeSchema(CoreSchemasApp.UserConnection.SourceCodeSchemaManager) {
				UId = Guid.NewGuid(),
				Name = "UsrWorkspaceCode",
				IsCoreSchema = true,
				Body = "namespace Norlelia.Configuration { public static class UsrWorkspaceCode { } }"
			};
			CompilerResults results = Compile(CreateWorkingDirectory(), "UsrWorkspace", GenerateSchemaSource(schema));
			Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output));
			UserConnection userConnection = CoreSchemasApp.UserConnection;
			// Stores the DLL bytes on the test workspace; the finally block sets them back to null
			// so that later app starts do not load this assembly.
			SetWorkspaceAssemblyData(userConnection, File.ReadAllBytes(results.PathToAssembly));
			try {
				// A second app start is needed because the workspace assembly is read when the app
				// starts.
				AppConnection appConnection = TestApp.StartAnother();

				Assembly workspaceAssembly = appConnection.Workspace.WorkspaceAssembly;
				Assert.NotNull(workspaceAssembly);
				Assert.NotNull(workspaceAssembly.GetType("Norlelia.Configuration.UsrWorkspaceCodeSchema"));
			} finally {
				SetWorkspaceAssemblyData(userConnection, null);
			}
		}

		/// <summary>
		/// Passes the bytes as a "Binary" parameter and picks the workspace row by name; with null
		/// the column is cleared.
		/// </summary>
		private static void SetWorkspaceAssemblyData(UserConnection userConnection, byte[] assemblyData) {
			(new Norlelia.Core.DB.Update(userConnection, "SysWorkspace")
				.Set("AssemblyData", Norlelia.Core.DB.Column.Parameter(assemblyData, "Binary"))
				.Where("Name").IsEqual(Norlelia.Core.DB.Column.Parameter(CoreSchemasApp.WorkspaceName)) as Norlelia.Core.DB.Update).Execute();
		}

		[Fact]
		public void GeneratedEntitySchemaCompilesToAnAssemblyWithTheEntitySchemaClass() {
			UserConnection userConnection = CoreSchemasApp.UserConnection;
			Norlelia.Core.Entities.EntitySchemaManager manager = userConnection.EntitySchemaManager;
			var schema = new Norlelia.Core.Entities.EntitySchema(manager) {
				UId = Guid.NewGuid(),
				Name = "UsrCodegenThing"
			};
			// AddColumn returns the new column, which is renamed here so that the generated class
			// has a real property.
			schema.AddColumn("Text").Name = "Caption";
			SchemaCodeGenerator<Norlelia.Core.Entities.EntitySchema> generator = manager.GetGenerator(userConnection);
			// Fails with a message instead of a NullReferenceException further down.
			Assert.True(generator != null, "EntitySchemaManager has no code generator for entity schemas");
			string source;
			using (var writer = new StringWriter()) {
				writer.WriteLine("namespace " + generator.Namespace + " {");
				writer.WriteLine("using System; using System.Collections.Generic; using System.Collections.ObjectModel;");
				writer.WriteLine("using Norlelia.Common; using Norlelia.Core; using Norlelia.Core.Entities;");
				var context = new GeneratorContext(writer);
				// The manager builds the generator resource for the in-memory schema, with a new
				// GUID.
				generator.WriteSchemaSourceInContext(manager.GetSchemaCodeGeneratorResource(schema, Guid.NewGuid()),
					context, GeneratorTokenVisibility.Public);
				context.CloseOpenedTokens(0);
				writer.WriteLine("}");
				source = writer.ToString();
			}

			CompilerResults results = Compile(CreateWorkingDirectory(), "UsrCodegenThingSchema", source);

			Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output));
			Type schemaType = Assembly.LoadFrom(results.PathToAssembly)
				.GetType(generator.Namespace + ".UsrCodegenThingSchema", true);
			Assert.True(typeof(Norlelia.Core.Entities.EntitySchema).IsAssignableFrom(schemaType));
		}

		[Fact]
		public void CopiedReferencesKeepTheirPathsAndValues() {
			string corePath = typeof(Schema).Assembly.Location, commonPath = typeof(LocalizableString).Assembly.Location;
			var references = new CodeCompilerReferenceCollection();
			references.Add("Norlelia.Core", corePath);
			references.Add("Norlelia.Common", commonPath);
			// One reference gets a value and one is set to null explicitly, so the copy must
			// preserve both a value and a null.
			references.SetValueByName("Norlelia.Core", "Core");
			references.SetValueByName("Norlelia.Common", null);

			var copy = new CodeCompilerReferenceCollection(references);

			// The copy keeps the references in the order they were added.
			Assert.Equal(new[] { corePath, commonPath }, copy.Select(reference => reference.Path));
			Assert.Equal("Core", copy.GetValueByName("Norlelia.Core"));
			Assert.Null(copy.GetValueByName("Norlelia.Common"));
		}

		[Fact]
		public void SavedSourceCodeSchemaWithSyntaxErrorComesBackAsCompilerErrors() {
			WithSavedSourceCodeSchema("UsrBroken",
				"namespace Norlelia.Configuration { public class UsrBroken { int Get() { return 1 } } }",
				schema => {
					// Only the broken body is compiled; with one source, the file is UsrBroken.cs,
					// which the errors must name.
					CompilerResults results = Compile(CreateWorkingDirectory(), "UsrBroken", schema.Body);

					Assert.True(results.Errors.HasErrors);
					Assert.Contains(results.Errors.Cast<CompilerError>(), error => error.FileName.EndsWith("UsrBroken.cs"));
				});
		}
	}
}
