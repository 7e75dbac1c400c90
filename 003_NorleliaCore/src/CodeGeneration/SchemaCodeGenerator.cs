/*
 * Turns a schema object into C# source text and stores it as a SysSchemaSource entity.
 * GenerateSources calls GenerateSchemaSource, which merges using directives, writes the namespace
 * and usings, and then calls WriteSchemaSourceInContext to write the class region, documentation,
 * attributes, class name and body. Derived generators supply the usings and the class body. The
 * protected helpers fill MethodCollectionItem and PropertyCollectionItem lists with generated code
 * that rebuilds the schema's methods, usings and localizable strings. The source configuration and
 * the process schema manager are created lazily and then shared by all later calls on the same
 * generator.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using Norlelia.Common;
using Norlelia.Core.Entities;
using Norlelia.Core.Process;

namespace Norlelia.Core.CodeGeneration
{
	/// <summary>
	/// Base class for source generators tied to one schema type. A derived class must implement
	/// SpecifyCommonUsingCollection and WriteSchemaClassBody; the other steps of
	/// WriteSchemaSourceInContext have default implementations.
	/// </summary>
	public abstract class SchemaCodeGenerator<TSchema> : CodeGenerator where TSchema : Schema, ISchemaManagerSchema<TSchema>
	{
		#region Constants

		protected const string StringEmpty = "";

		#endregion

		#region Private Methods

		/// <summary>
		/// Emits InitializeMethods. Its body calls SetMethodsDefInheritance() first, then re-adds
		/// compiler references, then registers one CreateXMethod() call per own method;
		/// AddSchemaClassMethods emits those factory methods. parentSchema is dereferenced, so it
		/// must not be null. For example, a reference named Foo with path bar.dll becomes
		/// Methods.References.Add("Foo", "bar.dll");, with name and path inserted as they are.
		/// </summary>
		private void AddInitializeMethodsMethod(TSchema schema, TSchema parentSchema,
			Collection<CodeGenerator.MethodCollectionItem> methodCollection) {
			var schemaMethodCreatorTextLineCollection = new Collection<string> {
				"SetMethodsDefInheritance();"
			};
			foreach (CodeCompilerReference schemaReference in schema.Methods.References) {
				// A reference is matched to the parent's references by path only, so it is
				// re-added only when the parent does not already have that path.
				if (parentSchema.Methods.References.FindByPath(schemaReference.Path) == null) {
					schemaMethodCreatorTextLineCollection.Add(
						"Methods.References.Add(\"" + schemaReference.Name + "\", " + "\"" + schemaReference.Path + "\");");
				}
			}
			foreach (SchemaMethod schemaMethod in schema.Methods) {
				// Inherited methods get no registration line here; only methods declared by this
				// schema are added.
				if (!schemaMethod.IsInherited) {
					schemaMethodCreatorTextLineCollection.Add("Methods.Add(Create" + schemaMethod.Name + "Method());");
				}
			}
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("InitializeMethods", true, string.Empty, true, string.Empty,
				schemaMethodCreatorTextLineCollection));
		}

		/// <summary>
		/// Emits InitializeUsings, which adds one SchemaUsing object initializer for each using of
		/// the schema.
		/// </summary>
		private void AddInitializeUsingsMethod(TSchema schema, Collection<CodeGenerator.MethodCollectionItem> methodCollection) {
			var methodBodyCollection = new Collection<string>();
			// With no usings, no InitializeUsings method is emitted at all.
			if (schema.Usings.Count == 0) {
				return;
			}
			foreach (SchemaUsing schemaUsing in schema.Usings) {
				// Each using expands to six lines. UId and CreatedInPackageId are written with
				// GeneratorUtilities.GenerateValue, while Name and Alias are quoted as they are.
				methodBodyCollection.AddRange(new Collection<string>() {
					"Usings.Add(new SchemaUsing() {",
					"\tUId = " + GeneratorUtilities.GenerateValue(schemaUsing.UId) + ",",
					"\tName = \"" + schemaUsing.Name + "\",",
					"\tAlias = \"" + schemaUsing.Alias + "\",",
					"\tCreatedInPackageId = " + GeneratorUtilities.GenerateValue(schemaUsing.CreatedInPackageId),
					"});"
				});
			}
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("InitializeUsings", true, string.Empty, false,
				string.Empty, methodBodyCollection));
		}

		/// <summary>
		/// Emits a LocalizableString property backed by a field named "_" plus the
		/// lower-camel-cased string name. The getter creates the value on first read and then
		/// returns the cached field. For a string named Caption, the getter is return _caption ??
		/// (_caption = new LocalizableString(Storage, Schema.GetResourceManagerName(),
		/// "&lt;ResourceItemName&gt;"));.
		/// </summary>
		private void AddLocalizableStringProperty(Collection<CodeGenerator.PropertyCollectionItem> publicProperties,
			SchemaLocalizableString localizableString, bool isOverride = false) {
			string fieldName = "_" + localizableString.Name.ToLowerCamelCase();
			var compositeLocalizableString = localizableString.Value;
			var stringGetterTextLineCollection = new Collection<string> {
				string.Format("return {0} ?? ({0} = new LocalizableString(Storage, {1}, \"{2}\"));",
					fieldName,
					"Schema.GetResourceManagerName()",
					compositeLocalizableString.ResourceItemName)
			};
			publicProperties.Add(new CodeGenerator.PropertyCollectionItem(localizableString.Name, "LocalizableString",
				isOverride, stringGetterTextLineCollection, new CodeGenerator.FieldToken(fieldName, "LocalizableString")));
		}

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the schema code generator.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="namespaceName">Namespace.</param>
		protected SchemaCodeGenerator(UserConnection userConnection, string namespaceName) {
			_userConnection = userConnection;
			_namespace = namespaceName;
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Filled on first read of SchemaSourceConfiguration.
		/// </summary>
		private SchemaCodeGeneratorSourceConfiguration<TSchema> _schemaSourceConfiguration;
		private readonly UserConnection _userConnection;
		private readonly string _namespace;
		/// <summary>
		/// Filled on first read of the ProcessSchemaManager property.
		/// </summary>
		private ProcessSchemaManager _processSchemaManager;

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Specifies code generation configuration.
		/// </summary>
		protected SchemaCodeGeneratorSourceConfiguration<TSchema> SchemaSourceConfiguration {
			get {
				// CreateSchemaSourceConfiguration runs once per generator. GenerateSchemaSource
				// passes the same CommonUsingCollection to SpecifyCommonUsingCollection on every
				// call, so entries build up across calls; the IndexOf check in
				// GenerateSchemaSource removes the duplicates.
				return _schemaSourceConfiguration ?? (_schemaSourceConfiguration = CreateSchemaSourceConfiguration());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// User connection.
		/// </summary>
		public UserConnection UserConnection {
			get { return _userConnection; }
		}

		/// <summary>
		/// Namespace of the generated source.
		/// </summary>
		public string Namespace {
			get { return _namespace; }
		}

		/// <summary>
		/// Process schema manager.
		/// </summary>
		public virtual ProcessSchemaManager ProcessSchemaManager {
			get {
				// The as cast gives null when the manager has a different type. A null result is
				// not cached, so the lookup runs again on the next read.
				return _processSchemaManager ?? (_processSchemaManager = UserConnection.GetSchemaManager("ProcessSchemaManager") as ProcessSchemaManager);
			}
		}

		/// <summary>
		/// Stream the generator result.
		/// </summary>
		public MemoryStream CodeStream {
			get; set;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates schema source configuration.
		/// </summary>
		/// <returns>Schema source configuration.</returns>
		protected virtual SchemaCodeGeneratorSourceConfiguration<TSchema> CreateSchemaSourceConfiguration() {
			// The default extension is ".cs"; GenerateSchemaSource appends it to the source name.
			return new SchemaCodeGeneratorSourceConfiguration<TSchema> {
				OutputExtension = ".cs"
			};
		}

		/// <summary>
		/// Write schema not constructed class name.
		/// </summary>
		protected virtual void WriteSchemaClassName(GeneratorContext context, SchemaCodeGeneratorResource<TSchema> resource,
			GeneratorTokenVisibility sourceVisibility) {
			// The class is named resource.SchemaName (Name + "Schema") and derives from
			// ParentSchemaFullName (ParentFullName + "Schema").
			WriteClassName(context, resource.SchemaName, resource.ParentSchemaFullName, false, resource.IsGeneric, resource.GenericTypeParameter,
				resource.GenericConstraint, sourceVisibility);
		}

		/// <summary>
		/// Writes attributes to source generation context.
		/// </summary>
		/// <param name="context">Source generation context.</param>
		/// <param name="schema">Schema.</param>
		protected virtual void WriteSchemaClassAttributes(GeneratorContext context, TSchema schema) {
		}

		/// <summary>
		/// Specifies method which adds required for source generation using directives.
		/// </summary>
		/// <param name="commonUsingCollection">Using directives collection.</param>
		/// <param name="schema">Schema.</param>
		protected abstract void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection, TSchema schema);

		/// <summary>
		/// Writes class body.
		/// </summary>
		/// <param name="context">Source generation context.</param>
		/// <param name="resource">Schema resource.</param>
		/// <param name="sourceVisibility">Source visibility.</param>
		protected abstract void WriteSchemaClassBody(GeneratorContext context, SchemaCodeGeneratorResource<TSchema> resource,
			GeneratorTokenVisibility sourceVisibility);

		/// <summary>
		/// Generates source of additional schemas.
		/// </summary>
		/// <param name="resource">Schema resource.</param>
		/// <param name="sources">Schema source collection.</param>
		protected virtual void GenerateAdditionalSources(SchemaCodeGeneratorResource<TSchema> resource, EntityCollection sources) {
		}

		/// <summary>
		/// Hook that AddInitializeSchemaLocalizableStringsMethods calls right after adding
		/// InitializeLocalizableStrings, so any items added here come before the per-string factory
		/// methods. By default it adds nothing.
		/// </summary>
		protected virtual void AddOverrideSchemaLocalizableStringsMethods(TSchema schema,
			Collection<CodeGenerator.MethodCollectionItem> methodCollection) {
		}

		/// <summary>
		/// Turns one schema method into a generated method. Both custom and regular methods go into
		/// publicMethodCollection.
		/// </summary>
		protected virtual void AddSchemaMethod(Collection<CodeGenerator.MethodCollectionItem> protectedMethodCollection,
			Collection<CodeGenerator.MethodCollectionItem> publicMethodCollection, SchemaMethod method) {
			// Inherited methods are emitted only when they are overridden.
			if (method.IsInherited && !method.IsOverride) {
				return;
			}
			var bodyLines = new Collection<string> {
				method.Body
			};
			// A custom method is passed as its raw body alone, with no name, return type or
			// argument list supplied here.
			if (method.IsCustom) {
				var methodItem = new CodeGenerator.MethodCollectionItem(bodyLines);
				publicMethodCollection.Add(methodItem);
				return;
			}
			// After the early return, an inherited method here is always also an override. So
			// isVirtual is true for inherited overrides and for own methods marked override, and
			// false for plain own methods.
			bool isVirtual = method.IsInherited || method.IsOverride;
			// The argument list is taken as the text of method.Arguments.ToString().
			var nonCustomMethodItem = new CodeGenerator.MethodCollectionItem(method.Name, isVirtual, method.ResultValueTypeName, method.Arguments.ToString(), false,
				string.Empty, bodyLines);
			publicMethodCollection.Add(nonCustomMethodItem);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Write class documentation.
		/// </summary>
		protected void WriteSchemaClassDocumentation(GeneratorContext context, SchemaCodeGeneratorResource<TSchema> resource) {
			context.WriteToken(new CodeGenerator.DocumentationToken(GetExcludeDocumentationSection()));
		}

		/// <summary>
		/// Creates source code documentation elements for supplied summary and remarks testLines.
		/// </summary>
		/// <param name="summary">Text that will be set as summary.</param>
		/// <param name="remarks">Text that will be set as remarks.</param>
		/// <returns>Source code documentation element collection.</returns>
		protected Collection<string> GetDocumentationSection(string summary, string remarks = null) {
			// Each non-empty part becomes three XML doc lines, and a period is appended. For
			// example, summary "Reads data" gives "/// Reads data.". When both parts are null or
			// empty, the result is an empty collection.
			var result = new Collection<string>();
			if (!string.IsNullOrEmpty(summary)) {
				result.Add("/// <summary>");
				result.Add("/// " + summary + ".");
				result.Add("/// </summary>");
			}
			if (!string.IsNullOrEmpty(remarks)) {
				result.Add("/// <remarks>");
				result.Add("/// " + remarks + ".");
				result.Add("/// </remarks>");
			}
			return result;
		}

		/// <summary>
		/// Emits InitializeLocalizableStrings, plus one CreateXLocalizableString factory for each
		/// non-inherited string.
		/// </summary>
		protected void AddInitializeSchemaLocalizableStringsMethods(TSchema schema,
			Collection<CodeGenerator.MethodCollectionItem> methodCollection) {
			// With no localizable strings, nothing is emitted and the override hook is not called
			// either.
			if (schema.LocalizableStrings.Count == 0) {
				return;
			}
			var schemaLocalizableStringCreatorTextLine = new Collection<string> {
				"SetLocalizableStringsDefInheritance();"
			};
			// The calls written here match the factory methods added by the loop below, because
			// both use the same IsInherited filter.
			foreach (SchemaLocalizableString localizableString in schema.LocalizableStrings) {
				if (!localizableString.IsInherited) {
					schemaLocalizableStringCreatorTextLine.Add("LocalizableStrings.Add(Create" + localizableString.Name +
						"LocalizableString());");
				}
			}
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("InitializeLocalizableStrings", true, string.Empty, true,
				string.Empty, schemaLocalizableStringCreatorTextLine));
			// The hook runs between the initializer and the factories, so whatever it adds keeps
			// that position in the method list.
			AddOverrideSchemaLocalizableStringsMethods(schema, methodCollection);
			foreach (SchemaLocalizableString schemaLocalizableString in schema.LocalizableStrings) {
				if (!schemaLocalizableString.IsInherited) {
					// The factory body builds the SchemaLocalizableString with its UId, name,
					// package and schema identifiers, then returns it. Its value is not written
					// here.
					var methodBodyCollection = new Collection<string>() {
						"SchemaLocalizableString localizableString = new SchemaLocalizableString() {",
						"\tUId = " + GeneratorUtilities.GenerateValue(schemaLocalizableString.UId) + ",",
						"\tName = \"" + schemaLocalizableString.Name + "\",",
						"\tCreatedInPackageId = " + GeneratorUtilities.GenerateValue(schemaLocalizableString.CreatedInPackageId) + ",",
						"\tCreatedInSchemaUId = " + GeneratorUtilities.GenerateValue(schemaLocalizableString.CreatedInSchemaUId) + ",",
						"\tModifiedInSchemaUId = " + GeneratorUtilities.GenerateValue(schemaLocalizableString.ModifiedInSchemaUId),
						"};",
						"return localizableString;"
					};
					methodCollection.Add(new CodeGenerator.MethodCollectionItem(
						string.Format("Create{0}LocalizableString", schemaLocalizableString.Name), "SchemaLocalizableString",
						string.Empty, false, string.Empty, methodBodyCollection));
				}
			}
		}

		/// <summary>
		/// Emits GetParentRealUIds taking Collection&lt;Guid&gt; realUIds. The body adds the given
		/// realUId as a literal produced by GeneratorUtilities.GenerateValue.
		/// </summary>
		protected void AddGetParentRealUIdsMethod(Collection<CodeGenerator.MethodCollectionItem> methodCollection, Guid realUId) {
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("GetParentRealUIds", true,
				"Collection<Guid> realUIds", true, "realUIds", new Collection<string> {
					string.Format("realUIds.Add({0});", GeneratorUtilities.GenerateValue(realUId))
				}));
		}

		/// <summary>
		/// Emits properties for localizable strings. This method changes the schema it is given:
		/// the first pass sets IsInherited on any string whose UId also exists in the parent
		/// schema.
		/// </summary>
		protected void AddSchemaLocalizableStringsAsProperties(TSchema schema,
			Collection<CodeGenerator.PropertyCollectionItem> propertyCollection) {
			var localizableStringCollection = schema.LocalizableStrings;
			if (localizableStringCollection.Count == 0) {
				return;
			}
			foreach (SchemaLocalizableString schemaLocalizableString in localizableStringCollection) {
				// Because IsInherited is set on the schema's own objects, a later
				// AddInitializeSchemaLocalizableStringsMethods call on the same schema also skips
				// these strings.
				if (!schemaLocalizableString.IsInherited && schema.ParentSchema != null &&
					schema.ParentSchema.LocalizableStrings.FindByUId(schemaLocalizableString.UId) != null) {
					schemaLocalizableString.IsInherited = true;
				}
			}
			// Non-inherited strings always get a property. Inherited strings get one only when
			// marked override, and that property is then emitted with the override flag set.
			foreach (SchemaLocalizableString localizableString in localizableStringCollection) {
				if (!localizableString.IsInherited) {
					AddLocalizableStringProperty(propertyCollection, localizableString, localizableString.IsOverride);
				} else if (localizableString.IsOverride) {
					AddLocalizableStringProperty(propertyCollection, localizableString, localizableString.IsOverride);
				}
			}
		}

		/// <summary>
		/// Emits InitializeMethods, InitializeUsings, and the CreateXMethod factories for both
		/// overridden and own methods. parentSchema must not be null. For each inherited override,
		/// the parent must contain a method with the same UId, because that lookup result is
		/// dereferenced.
		/// </summary>
		protected void AddSchemaClassMethods(TSchema schema, TSchema parentSchema,
			Collection<CodeGenerator.MethodCollectionItem> methodCollection) {
			AddInitializeMethodsMethod(schema, parentSchema, methodCollection);
			AddInitializeUsingsMethod(schema, methodCollection);
			foreach (SchemaMethod schemaMethod in schema.Methods) {
				// An overriding factory calls the base factory, marks the result IsOverride, and
				// adds only the references the parent's method lacks.
				if (schemaMethod.IsInherited && schemaMethod.IsOverride) {
					var parentSchemaMethod = parentSchema.Methods.FindByUId(schemaMethod.UId);
					var methodBodyCollection = new Collection<string> {
						string.Format("SchemaMethod method = base.Create{0}Method();", schemaMethod.Name),
						"method.IsOverride = true;"
					};
					foreach (CodeCompilerReference schemaReference in schemaMethod.References) {
						if (parentSchemaMethod.References.FindByPath(schemaReference.Path) == null) {
							methodBodyCollection.Add(string.Format("method.References.Add(\"{0}\", \"{1}\");", schemaReference.Name,
								schemaReference.Path));
						}
					}
					// The override sets ZipBody only when a body exists; otherwise the body from
					// the base factory is kept.
					if (!string.IsNullOrEmpty(schemaMethod.Body)) {
						// The body text is turned into a byte-array expression by
						// GeneratorUtilities.GetByteArrayStringForCodeGeneration.
						string byteArrayValue = GeneratorUtilities.GetByteArrayStringForCodeGeneration(schemaMethod.Body);
						methodBodyCollection.Add("method.ZipBody = " + byteArrayValue + ";");
					}
					methodBodyCollection.Add("return method;");
					methodCollection.Add(
						new CodeGenerator.MethodCollectionItem(string.Format("Create{0}Method", schemaMethod.Name), true, "SchemaMethod",
							string.Empty, false, string.Empty, methodBodyCollection));
				}
			}
			foreach (SchemaMethod schemaMethod in schema.Methods) {
				if (!schemaMethod.IsInherited) {
					// The object initializer is built without a trailing comma. Each optional
					// property first appends "," to the current last line. For example, with
					// ResultValueTypeName "bool" and IsCustom set, the lines end
					// "...CreatedInPackageId = X,", "ResultValueTypeName = \"bool\",", "IsCustom =
					// true", "};".
					var methodBodyCollection = new Collection<string> {
						"SchemaMethod method = new SchemaMethod() {", string.Format("\tUId = {0},", GeneratorUtilities.GenerateValue(schemaMethod.UId)),
						string.Format("\tName = \"{0}\",", schemaMethod.Name),
						string.Format("\tCreatedInSchemaUId = {0},", GeneratorUtilities.GenerateValue(schemaMethod.CreatedInSchemaUId)),
						string.Format("\tCreatedInPackageId = {0}", GeneratorUtilities.GenerateValue(schemaMethod.CreatedInPackageId))
					};
					if (!string.IsNullOrEmpty(schemaMethod.ResultValueTypeName)) {
						methodBodyCollection[methodBodyCollection.Count - 1] += ",";
						methodBodyCollection.Add(string.Format("\tResultValueTypeName = \"{0}\"", schemaMethod.ResultValueTypeName));
					}
					if (schemaMethod.IsOverride) {
						methodBodyCollection[methodBodyCollection.Count - 1] += ",";
						methodBodyCollection.Add("\tIsOverride = true");
					}
					if (schemaMethod.IsCustom) {
						methodBodyCollection[methodBodyCollection.Count - 1] += ",";
						methodBodyCollection.Add("\tIsCustom = true");
					}
					methodBodyCollection.Add("};");
					// Each argument becomes its own Arguments.Add initializer. IsParams uses the
					// same append-a-comma step, so the initializer stays valid whether or not that
					// flag is set.
					foreach (SchemaMethodArgument schemaMethodArgument in schemaMethod.Arguments) {
						methodBodyCollection.Add("method.Arguments.Add(new SchemaMethodArgument() {");
						methodBodyCollection.Add(string.Format("\tUId = {0},", GeneratorUtilities.GenerateValue(schemaMethodArgument.UId)));
						methodBodyCollection.Add(string.Format("\tName = \"{0}\",", schemaMethodArgument.Name));
						methodBodyCollection.Add(string.Format("\tCreatedInSchemaUId = {0},",
							GeneratorUtilities.GenerateValue(schemaMethodArgument.CreatedInSchemaUId)));
						methodBodyCollection.Add(string.Format("\tModifiedInSchemaUId = {0},",
							GeneratorUtilities.GenerateValue(schemaMethodArgument.ModifiedInSchemaUId)));
						methodBodyCollection.Add(string.Format("\tDirection = Norlelia.Common.ParameterDirection.{0},",
							schemaMethodArgument.Direction.ToString()));
						methodBodyCollection.Add(string.Format("\tValueTypeName = \"{0}\",", schemaMethodArgument.ValueTypeName));
						methodBodyCollection.Add(string.Format("\tCreatedInPackageId = {0}",
							GeneratorUtilities.GenerateValue(schemaMethod.CreatedInPackageId)));
						if (schemaMethodArgument.IsParams) {
							methodBodyCollection[methodBodyCollection.Count - 1] += ",";
							methodBodyCollection.Add("\tIsParams = true");
						}
						methodBodyCollection.Add("});");
					}
					// All of the method's references are written here, with no comparison against
					// the parent.
					foreach (CodeCompilerReference schemaReference in schemaMethod.References) {
						methodBodyCollection.Add(string.Format("method.References.Add(\"{0}\", \"{1}\");", schemaReference.Name,
							schemaReference.Path));
					}
					// Own methods always get a ZipBody. A null or empty body is encoded as the
					// empty string, unlike the override path above, which omits ZipBody in that
					// case.
					string byteArrayValue = GeneratorUtilities.GetByteArrayStringForCodeGeneration(
						string.IsNullOrEmpty(schemaMethod.Body) ? string.Empty : schemaMethod.Body);
					methodBodyCollection.Add("method.ZipBody = " + byteArrayValue + ";");
					methodBodyCollection.Add("return method;");
					methodCollection.Add(new CodeGenerator.MethodCollectionItem(string.Format("Create{0}Method", schemaMethod.Name),
						"SchemaMethod", string.Empty, false, string.Empty, methodBodyCollection));
				}
			}
		}

		/// <summary>
		/// Hands every schema method to the virtual AddSchemaMethod, which decides which ones
		/// produce output.
		/// </summary>
		protected virtual void AddSchemaMethods(TSchema schema, TSchema parentSchema,
			Collection<CodeGenerator.MethodCollectionItem> protectedMethodCollection,
			Collection<CodeGenerator.MethodCollectionItem> publicMethodCollection) {
			foreach (SchemaMethod schemaMethod in schema.Methods) {
				AddSchemaMethod(protectedMethodCollection, publicMethodCollection, schemaMethod);
			}
		}

		/// <summary>
		/// Writes the schema's embedded events process into the same context through the manager's
		/// process schema generator, with public visibility.
		/// </summary>
		protected virtual void WriteInternalProcessSchemaInContext(ProcessBasedSchema schema, GeneratorContext context) {
			ProcessSchemaGenerator processSchemaGenerator = schema.SchemaManager.GetProcessSchemaGenerator(this.UserConnection);
			string parentName;
			string parentFullName;

			// When the events process has no parent, or its parent is the default process schema,
			// the class derives from DefEmbeddedProcessSchema and is qualified by that object's
			// runtime namespace. Otherwise it is qualified by this generator's Namespace; for
			// example, parent Foo with Namespace A.B gives ParentFullName A.B.Foo.
			if (schema.EventsProcessSchema.ParentSchema == null || schema.EventsProcessSchema.ParentSchema.UId.Equals(ProcessSchemaManager.DefSchema.UId)) {
				parentName = this.UserConnection.ProcessSchemaManager.DefEmbeddedProcessSchema.Name;
				parentFullName = string.Format("{0}.{1}", this.UserConnection.ProcessSchemaManager.DefEmbeddedProcessSchema.GetType().Namespace, parentName);
			} else {
				parentName = schema.EventsProcessSchema.ParentSchema.Name;
				parentFullName = string.Format("{0}.{1}", Namespace, schema.EventsProcessSchema.ParentSchema.Name);
			}
			var resource = new SchemaCodeGeneratorResource<ProcessSchema> {
				Item = schema.EventsProcessSchema,
				Name = schema.EventsProcessSchema.Name,
				ParentName = parentName,
				ParentFullName = parentFullName
			};
			processSchemaGenerator.WriteSchemaSourceInContext(resource, context, GeneratorTokenVisibility.Public);
		}

		/// <summary>
		/// Creates source for specified schema.
		/// </summary>
		/// <param name="resource">Schema resource.</param>
		/// <param name="sourceCollection">Collection that stores generated sources.</param>
		/// <param name="sourceFileName">Source file name. If source file name is empty resource identificator used.</param>
		protected virtual void GenerateSchemaSource(SchemaCodeGeneratorResource<TSchema> resource, EntityCollection sourceCollection,
			string sourceFileName = null) {
			// The using list merges the configured common usings with the schema's own usings,
			// then sorts them.
			var commonUsingCollection = new System.Collections.Generic.List<string>();
			SpecifyCommonUsingCollection(SchemaSourceConfiguration.CommonUsingCollection, resource.Item);
			foreach (string commonUsing in SchemaSourceConfiguration.CommonUsingCollection) {
				// IndexOf removes the duplicates that build up in the shared configuration
				// collection.
				if (commonUsingCollection.IndexOf(commonUsing) == -1) {
					commonUsingCollection.Add(commonUsing);
				}
			}
			foreach (SchemaUsing schemaUsing in resource.Item.Usings) {
				// Only the Name is checked against the list. With a non-empty alias the entry is
				// written as "Alias = Name", for example "css = X.Y".
				if (!commonUsingCollection.Contains(schemaUsing.Name)) {
					commonUsingCollection.Add(StringUtilities.ConcatIfNotEmpty(new string[] {schemaUsing.Alias, schemaUsing.Name},
						" = "));
				}
			}
			var sysSchemaSource = CreateSysSchemaSource(resource);
			// The explicit file name wins when given; otherwise resource.Name is used. Either way
			// the configured extension is appended, so "Account" becomes "Account.cs".
			var sourceName = string.IsNullOrEmpty(sourceFileName) ? resource.Name : sourceFileName;
			sysSchemaSource.Name = sourceName + SchemaSourceConfiguration.OutputExtension;
			using (var stream = new MemoryStream()) {
				using (var streamWriter = new StreamWriter(stream, Encoding.UTF8)) {
					var context = new GeneratorContext(streamWriter);
					// Writing order is namespace, sorted usings, then the class.
					// CloseOpenedTokens(0) is called last so that whatever it writes is included.
					WriteNamespace(context, Namespace);
					commonUsingCollection.Sort();
					WriteUsingCollection(context, commonUsingCollection);
					WriteSchemaSourceInContext(resource, context, GeneratorTokenVisibility.Public);
					context.CloseOpenedTokens(0);
					// StreamWriter buffers its output, so it must be flushed before SetStreamValue
					// reads the MemoryStream. Both steps must stay inside the using blocks,
					// because disposing the writer also closes the stream.
					context.Writer.Flush();
					sysSchemaSource.SetStreamValue("Source", stream);
					stream.Flush();
				}
			}
			sourceCollection.Add(sysSchemaSource);
		}

		/// <summary>
		/// The new source entity is linked to the schema by resource.SchemaId.
		/// </summary>
		protected virtual Core.Configuration.SysSchemaSource CreateSysSchemaSource(SchemaCodeGeneratorResource<TSchema> resource) {
			return new Core.Configuration.SysSchemaSource(UserConnection) {
				SysSchemaId = resource.SchemaId
			};
		}
		
		/// <summary>
		/// Creates an empty collection of SysSchemaSource entities for the given connection.
		/// </summary>
		internal static EntityCollection CreateSourcesEntityCollection(UserConnection userConnection) {
			return new Core.Entities.EntityCollection(userConnection, "SysSchemaSource", "SystemEntitySchemaManager");
		}

		/// <summary>
		/// Produces the entity collection holding the main source plus any additional sources. For
		/// the process schema manager, the parent schema is swapped temporarily during generation.
		/// </summary>
		public virtual EntityCollection GenerateSources(SchemaCodeGeneratorResource<TSchema> resource) {
			TSchema parentSchema = null;
			// Only the manager named "ProcessSchemaManager" is handled; for any other manager
			// parentSchema stays null and nothing is swapped or restored.
			if (resource.Item.Manager.Name == "ProcessSchemaManager") {
				parentSchema = resource.Item.ParentSchema;
				TSchema def = ((SchemaManager<TSchema>)resource.Item.Manager).DefSchema;
				// If the parent's UId differs from the manager's DefSchema, the parent is replaced
				// by DefSchema during generation. Equal UIds leave the parent untouched.
				if (parentSchema != null && def != null && parentSchema.UId != def.UId) {
					resource.Item.ParentSchema = def;
				}
			}
			EntityCollection sourceCollection = CreateSourcesEntityCollection(UserConnection);
			GenerateSchemaSource(resource, sourceCollection, resource.SourceName);
			GenerateAdditionalSources(resource, sourceCollection);
			// Whenever a parent was saved, it is assigned back after generation, whether or not it
			// was swapped.
			if (parentSchema != null) {
				resource.Item.ParentSchema = parentSchema;
			}
			return sourceCollection;
		}

		/// <summary>
		/// Writes schema body to supplied context.
		/// </summary>
		/// <param name="resource">Schema resource.</param>
		/// <param name="context">Source generation context.</param>
		/// <param name="sourceVisibility">Source visibility.</param>
		public virtual void WriteSchemaSourceInContext(SchemaCodeGeneratorResource<TSchema> resource,
			GeneratorContext context, GeneratorTokenVisibility sourceVisibility) {
			// Writes the class region, documentation, attributes, class declaration and body in
			// that order. Derived generators change only the virtual and abstract steps, not the
			// order.
			WriteClassRegion(context, resource.SchemaName, sourceVisibility);
			WriteSchemaClassDocumentation(context, resource);
			WriteSchemaClassAttributes(context, resource.Item);
			WriteSchemaClassName(context, resource, sourceVisibility);
			WriteSchemaClassBody(context, resource, sourceVisibility);
		}
	}
	#endregion
}
