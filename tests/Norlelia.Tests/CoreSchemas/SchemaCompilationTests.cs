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
	using CodeCompiler = Norlelia.Core.CodeGeneration.CodeCompiler;
	using Xunit;

	/// <summary>
	/// A source code schema generated to C# and compiled for real by <see cref="CodeCompiler"/>; a source with a
	/// syntax error comes back as compiler errors.
	/// </summary>
	[Collection(CoreSchemasApp.DatabaseCollection)]
	public class SchemaCompilationTests
	{
		private static string CreateWorkingDirectory() {
			string path = Path.Combine(Path.GetTempPath(), "norlelia-core-schemas-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		private static CompilerResults Compile(string directory, string assemblyName, string source) {
			string sourcePath = Path.Combine(directory, assemblyName + ".cs");
			File.WriteAllText(sourcePath, source);
			var references = new CodeCompilerReferenceCollection();
			references.Add("System", typeof(Uri).Assembly.Location);
			references.Add("Norlelia.Common", typeof(LocalizableString).Assembly.Location);
			references.Add("Norlelia.Core", typeof(Schema).Assembly.Location);
			return new CodeCompiler().CompileSourceFiles(new AssemblyName(assemblyName) { Version = new Version(1, 0, 0, 0) },
				new Collection<string> { sourcePath }, references, Path.Combine(directory, assemblyName + ".dll"), 2);
		}

		private static string GenerateSchemaSource(SourceCodeSchema schema) {
			var resource = new SchemaCodeGeneratorResource<SourceCodeSchema> {
				Item = schema,
				Name = schema.Name,
				ParentName = "SourceCode",
				ParentFullName = "Norlelia.Core.SourceCode"
			};
			var generator = new SourceCodeSchemaGenerator(null, "Norlelia.Configuration");
			using (var writer = new StringWriter()) {
				writer.WriteLine("namespace Norlelia.Configuration {");
				writer.WriteLine("using System; using System.Collections.Generic; using System.Collections.ObjectModel;");
				writer.WriteLine("using Norlelia.Common; using Norlelia.Core;");
				var context = new GeneratorContext(writer);
				generator.WriteSchemaSourceInContext(resource, context, GeneratorTokenVisibility.Public);
				context.CloseOpenedTokens(0);
				writer.WriteLine("}");
				return writer.ToString();
			}
		}

		[Fact]
		public void GeneratedSourceCodeSchemaCompilesToAnAssemblyWithTheSchemaClass() {
			var schema = new SourceCodeSchema(new SourceCodeSchemaManager()) {
				UId = Guid.NewGuid(),
				Name = "UsrGreeting",
				IsCoreSchema = true,
				Body = "namespace Norlelia.Configuration { public static class UsrGreeting { public static string Say() { return \"hi\"; } } }"
			};
			string directory = CreateWorkingDirectory();

			CompilerResults results = Compile(directory, "UsrGreetingSchema", GenerateSchemaSource(schema));

			Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output));
			Assembly assembly = Assembly.LoadFrom(results.PathToAssembly);
			Type schemaType = assembly.GetType("Norlelia.Configuration.UsrGreetingSchema", true);
			Assert.True(typeof(SourceCodeSchema).IsAssignableFrom(schemaType));
		}

		[Fact]
		public void CompiledWorkspaceAssemblyIsLoadedByInitializeWorkspace() {
			var schema = new SourceCodeSchema(new SourceCodeSchemaManager()) {
				UId = Guid.NewGuid(),
				Name = "UsrWorkspaceCode",
				IsCoreSchema = true,
				Body = "namespace Norlelia.Configuration { public static class UsrWorkspaceCode { } }"
			};
			CompilerResults results = Compile(CreateWorkingDirectory(), "UsrWorkspace", GenerateSchemaSource(schema));
			Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output));
			UserConnection userConnection = CoreSchemasApp.UserConnection;
			SetWorkspaceAssemblyData(userConnection, File.ReadAllBytes(results.PathToAssembly));
			try {
				AppConnection appConnection = CoreSchemasApp.StartApp(false);

				appConnection.InitializeWorkspace(CoreSchemasApp.WorkspaceName);

				Assembly workspaceAssembly = appConnection.Workspace.WorkspaceAssembly;
				Assert.NotNull(workspaceAssembly);
				Assert.NotNull(workspaceAssembly.GetType("Norlelia.Configuration.UsrWorkspaceCodeSchema"));
			} finally {
				SetWorkspaceAssemblyData(userConnection, null);
			}
		}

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
			schema.AddColumn("Text").Name = "Caption";
			SchemaCodeGenerator<Norlelia.Core.Entities.EntitySchema> generator = manager.GetGenerator(userConnection);
			Assert.True(generator != null, "EntitySchemaManager has no code generator for entity schemas");
			string source;
			using (var writer = new StringWriter()) {
				writer.WriteLine("namespace " + generator.Namespace + " {");
				writer.WriteLine("using System; using System.Collections.Generic; using System.Collections.ObjectModel;");
				writer.WriteLine("using Norlelia.Common; using Norlelia.Core; using Norlelia.Core.Entities;");
				var context = new GeneratorContext(writer);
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
		public void SourceWithSyntaxErrorComesBackAsCompilerErrors() {
			string directory = CreateWorkingDirectory();

			CompilerResults results = Compile(directory, "UsrBroken",
				"namespace Norlelia.Configuration { public class UsrBroken { int Get() { return 1 } } }");

			Assert.True(results.Errors.HasErrors);
			Assert.Contains(results.Errors.Cast<CompilerError>(), error => error.FileName.EndsWith("UsrBroken.cs"));
		}
	}
}
