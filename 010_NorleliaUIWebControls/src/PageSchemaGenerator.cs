/*
 * Generates C# source text for a page schema: a schema class, optionally a "Stub" base class for
 * it, a "SchemaUserControl" class, and the classes of the page's embedded events process.
 * GenerateSources first replaces the resource names with name macros and then calls the base
 * generator. WriteSchemaSourceInContext then writes one or two schema classes through
 * WriteSchemaSource and WriteSchemaClassBody. The PageSchemaGenerationMode value decides which
 * parts each pass writes, and it stays changed on the instance between calls. Method items are
 * collected into lists such as _protectedMethods, extended by control generators that receive this
 * generator, and written out in a fixed order.
 */
namespace Norlelia.UI.WebControls
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Text;
	using System.Globalization;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Norlelia.Core.Process.Configuration;
	using Norlelia.Core.CodeGeneration;
	using Json = Norlelia.Common.Json;

	#region Class: PageSchemaGenerator

	/// <summary>
	/// Writes page schemas as code, delegating each control to the PageSchemaControlGenerator of
	/// its control type and each events process to the process schema generator of the schema
	/// manager.
	/// </summary>
	public class PageSchemaGenerator : SchemaCodeGenerator<PageSchema>
	{

		#region Fields: Private

		/// <summary>
		/// Holds the "InitializeControls" item from _protectedMethods once WriteSchemaClassBody has
		/// looked it up; it stays null until then.
		/// </summary>
		private CodeGenerator.MethodCollectionItem _initControlsMethod;
		/// <summary>
		/// Collects protected method items for the schema class; items added here stay across calls
		/// on the same instance.
		/// </summary>
		private readonly Collection<CodeGenerator.MethodCollectionItem> _protectedMethods =
			new Collection<CodeGenerator.MethodCollectionItem>();

		/// <summary>
		/// Exposed through PrivateMethods and written as private methods by WriteSchemaClassBody,
		/// just before the protected ones.
		/// </summary>
		private readonly Collection<CodeGenerator.MethodCollectionItem> _privateMethods =
			new Collection<CodeGenerator.MethodCollectionItem>();

		/// <summary>
		/// Starts as PageSchemaClass; WriteSchemaSourceInContext switches it to PageSchemaClassStub
		/// and then to Both when a stub class is needed, and leaves it at Both afterwards.
		/// </summary>
		private PageSchemaGenerationMode _pageSchemaGenerationMode = PageSchemaGenerationMode.PageSchemaClass;

	#endregion

		#region Constructors: Public

		public PageSchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		#endregion

		#region Properties: Public

		public Collection<CodeGenerator.MethodCollectionItem> ProtectedMethods {
			get {
				return _protectedMethods;
			}
		}

		public Collection<CodeGenerator.MethodCollectionItem> PrivateMethods {
			get {
				return _privateMethods;
			}
		}

		public CodeGenerator.MethodCollectionItem InitControlsMethod {
			get {
				return _initControlsMethod;
			}
		}

		/// <summary>
		/// Set from resource.Name by WriteSchemaClassBody, so after GenerateSources it holds the
		/// schema-name macro rather than the real name.
		/// </summary>
		private string _pageSchemaName;
		public string PageSchemaName {
			get {
				return _pageSchemaName;
			}
		}

		/// <summary>
		/// Режим генерации файла исходного кода страницы.
		/// </summary>
		public PageSchemaGenerationMode PageSchemaGenerationMode {
			get {
				return _pageSchemaGenerationMode;
			}
			set {
				_pageSchemaGenerationMode = value;
			}
		}

	#endregion

		#region Methods: Private

		/// <summary>
		/// Hands every control of the schema to the generator of its control type, passing this
		/// generator, an empty prefix, the top-level control and -1; controls whose type has no
		/// generator are skipped.
		/// </summary>
		private void WritePageSchemaControls(PageSchema pageSchema, PageSchema parentPageSchema,
			Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
			CodeGenerator.MethodCollectionItem initControlsMethod) {
			foreach (PageControl control in pageSchema.Controls) {
				PageSchemaControlType controlType = pageSchema.PageSchemaControlTypeManager.GetInstanceByName(
					control.GetType().Name);
				PageSchemaControlGenerator codeGenerator = controlType.PageSchemaControlGenerator;
				if (codeGenerator != null) {
					codeGenerator.WriteControl(this, control, controlType, string.Empty, pageSchema.TopLevelControl,
						pageSchema, false, -1);
				}
			}
		}

		/// <summary>
		/// Builds the bodies of InitializeProperties, InitializeParameters,
		/// InitializeEventsProcessSchema and InitializeControls and appends those four items to
		/// protectedMethods in that order; WriteSchemaClassBody later finds two of them by name.
		/// </summary>
		private void WriteInitializeMethods(SchemaCodeGeneratorResource<PageSchema> resource, PageSchema pageSchema,
			PageSchema parentPageSchema, Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			var initializePropertiessMethodCollectionItem = new Collection<string>();
			// UId is only written for a schema that does not extend its parent; RealUId, Name,
			// ParentSchemaUId and CreatedInPackageId are always written.
			if (!pageSchema.ExtendParent) {
				initializePropertiessMethodCollectionItem.Add(string.Format("UId = {0};",
						GeneratorUtilities.GenerateValue(pageSchema.UId)));
			}
			initializePropertiessMethodCollectionItem.Add(string.Format("RealUId = {0};",
					GeneratorUtilities.GenerateValue(pageSchema.RealUId)));
			initializePropertiessMethodCollectionItem.Add(
				string.Format("Name = \"{0}\";", resource.Name));
			initializePropertiessMethodCollectionItem.Add(
				string.Format("ParentSchemaUId = {0};",
					GeneratorUtilities.GenerateValue(pageSchema.ParentSchemaUId)));
			initializePropertiessMethodCollectionItem.Add(string.Format("CreatedInPackageId = {0};",
					GeneratorUtilities.GenerateValue(pageSchema.CreatedInPackageId)));
			// From here a property is written only when it differs from the parent schema's value,
			// e.g. Width 800 against a parent Width of 600 adds "Width = 800;". Booleans are
			// lowered so True becomes the C# literal true.
			if (pageSchema.Maximized != parentPageSchema.Maximized) {
				initializePropertiessMethodCollectionItem.Add(
					string.Format("Maximized = {0};", pageSchema.Maximized.ToString().ToLower()));
			}
			if (pageSchema.Width != parentPageSchema.Width) {
				initializePropertiessMethodCollectionItem.Add(
					string.Format("Width = {0};", pageSchema.Width));
			}
			if (pageSchema.Height != parentPageSchema.Height) {
				initializePropertiessMethodCollectionItem.Add(
					string.Format("Height = {0};", pageSchema.Height));
			}
			// Compared ordinally, so panel names that differ only in case still produce an
			// assignment.
			if (!pageSchema.ValidationMessagePanel.Equals(parentPageSchema.ValidationMessagePanel,
					StringComparison.Ordinal)) {
				initializePropertiessMethodCollectionItem.Add(
					string.Format("ValidationMessagePanel = \"{0}\";",
						pageSchema.ValidationMessagePanel));
			}
			if (pageSchema.UseProfile != parentPageSchema.UseProfile) {
				initializePropertiessMethodCollectionItem.Add(
					string.Format("UseProfile = {0};", pageSchema.UseProfile.ToString().ToLower()));
			}
			if (pageSchema.HelpContextId != parentPageSchema.HelpContextId) {
				initializePropertiessMethodCollectionItem.Add(
					string.Format("HelpContextId = \"{0}\";", pageSchema.HelpContextId));
			}
			if (pageSchema.PrimaryDataSourceName != parentPageSchema.PrimaryDataSourceName) {
				initializePropertiessMethodCollectionItem.Add(
					string.Format("PrimaryDataSourceName = \"{0}\";", pageSchema.PrimaryDataSourceName));
			}
			// The body may hold only the always-written lines when nothing differs from the
			// parent.
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("InitializeProperties", true, string.Empty, true,
					string.Empty, initializePropertiessMethodCollectionItem));

			// Each own (non-inherited) parameter gets one call line here and its own
			// Initialize<Name>Parameter method; inherited ones are left to the parent class.
			var initializeParametersMethodCollectionItem = new Collection<string>();
			foreach (PageSchemaParameter parameter in pageSchema.Parameters) {
				if (!parameter.IsInherited) {
					initializeParametersMethodCollectionItem.Add(
						string.Format("Parameters.Add(Initialize{0}Parameter());", parameter.Name));
					GenerateInitializeParameterMethod(parameter, protectedMethods);
				}
			}
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("InitializeParameters", true, string.Empty, true,
					string.Empty, initializeParametersMethodCollectionItem));

			// Created with an empty body; WritePageSchemaEventsProcess may add the events-process
			// assignment to it afterwards.
			CodeGenerator.MethodCollectionItem initializeEventsProcessSchemaMethodCollectionItem =
				new CodeGenerator.MethodCollectionItem("InitializeEventsProcessSchema", true, string.Empty, false,
				string.Empty, new Collection<string>());
			protectedMethods.Add(initializeEventsProcessSchemaMethodCollectionItem);

			// Starts with the call to the base method so that control initialization added later
			// runs after the parent's controls exist.
			CodeGenerator.MethodCollectionItem initializeControlsMethodCollectionItem =
				new CodeGenerator.MethodCollectionItem("InitializeControls", true, string.Empty, false,
				string.Empty, new Collection<string> {
					"base.InitializeControls();"
				});
			protectedMethods.Add(initializeControlsMethodCollectionItem);
		}

		/// <summary>
		/// Adds a method named Initialize&lt;Name&gt;Parameter that returns a new instance of the
		/// parameter's runtime class with its identifiers and data value type set, e.g. a parameter
		/// "Contact" yields InitializeContactParameter.
		/// </summary>
		private void GenerateInitializeParameterMethod(PageSchemaParameter parameter,
			Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			// The doubled braces in the first format string produce a single "{" in the output;
			// the last member line has no trailing comma because the closing "};" follows.
			var initializeParameterMethodCollectionItem = new Collection<string> {
				string.Format("return new {0}() {{", parameter.GetType().Name),
				string.Format("\tUId = {0},", GeneratorUtilities.GenerateValue(parameter.UId)),
				string.Format("\tName = \"{0}\",", parameter.Name),
				string.Format("\tCreatedInSchemaUId = {0},",
					GeneratorUtilities.GenerateValue(parameter.CreatedInSchemaUId)),
				string.Format("\tModifiedInSchemaUId = {0},",
					GeneratorUtilities.GenerateValue(parameter.ModifiedInSchemaUId)),
				string.Format("\tDataValueTypeUId = {0}",
					GeneratorUtilities.GenerateValue(parameter.DataValueTypeUId)), "};"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(
					string.Format("Initialize{0}Parameter", parameter.Name), false, parameter.GetType().Name,
					string.Empty, false, string.Empty, initializeParameterMethodCollectionItem));
		}

		/// <summary>
		/// Writes the &lt;Name&gt;SchemaUserControl class deriving from
		/// &lt;ParentFullName&gt;SchemaUserControl. Any events process class is written first,
		/// because GeneratePageSchemaEventsProcess writes to the same context before the class
		/// header is opened. Always returns true.
		/// </summary>
		private bool GenerateAscxCodeSource(SchemaCodeGeneratorResource<PageSchema> resource,
			GeneratorContext context) {

			string className = resource.Name + "SchemaUserControl";
			string parentClassName = resource.ParentFullName + "SchemaUserControl";
			var pageSchema = resource.Item;
			// Falls back to looking up the parent by name when the schema object has no
			// ParentSchema set.
			PageSchema parentPageSchema = pageSchema.ParentSchema ?? pageSchema.PageSchemaManager.GetInstanceByName(resource.ParentName);
			var methodCollection = new Collection<CodeGenerator.MethodCollectionItem>();
			var privateMethodCollection = new Collection<CodeGenerator.MethodCollectionItem>();
			var initializePageSchemaControls = new Collection<string> {
				"base.InitializePageSchemaControls();",
				"if (!PageContainer.IsDesignMode) {\r\n\t\t\t\t\tInitializeEmbeddedProcess();\r\n\t\t\t\t}"
			};
			var subscribeOnControlEvents = new Collection<string>();
			var unsubscribeOnControlEvents = new Collection<string>();
			Collection<CodeGenerator.MethodCollectionItem> addMethodCollection =
				new Collection<CodeGenerator.MethodCollectionItem>();
			Collection<CodeGenerator.MethodCollectionItem> customMethods =
					new Collection<CodeGenerator.MethodCollectionItem>();
			var propertyCollection = new Collection<CodeGenerator.PropertyCollectionItem>();
			// Returns an empty body when the page has no events process, so
			// InitializeEmbeddedProcess is then generated empty.
			Collection<string> eventProcessCollection = GeneratePageSchemaEventsProcess(resource, context);
			// Event handlers and subscription lines are only generated when there is an events
			// process to raise the events.
			if (pageSchema.EventsProcessSchema != null) {
				foreach (PageControl control in pageSchema.Controls) {
					PageSchemaControlType controlType = pageSchema.PageSchemaControlTypeManager.GetInstanceByName(
						control.GetType().Name);
					PageSchemaControlGenerator codeGenerator = controlType.PageSchemaControlGenerator;
					if (codeGenerator == null) {
						continue;
					}
					// The generator instance is shared per control type, so its PageSchema is set
					// before each use.
					codeGenerator.PageSchema = pageSchema;
					codeGenerator.GeneratePageControlEventHandlers(control, controlType, addMethodCollection,
						subscribeOnControlEvents, unsubscribeOnControlEvents);
				}
				// Only pages built directly on the base schema get PageLoadComplete; the
				// IsPageLoadCompleted flag on the container makes the event fire once per
				// container even if the method runs again.
				if (pageSchema.ParentSchemaUId == PageSchema.BaseSchemaUId) {
					methodCollection.Add(new CodeGenerator.MethodCollectionItem("PageLoadComplete", true,
						"object sender, EventArgs e", false,
						string.Empty, new Collection<string> {
							"if (!((PageContainer)PageContainer).IsPageLoadCompleted) {",
							"\t((PageContainer)PageContainer).IsPageLoadCompleted = true;",
							"\tThrowEvent(\"PageLoadComplete\");",
							"}"
						}));
				}
			}
			WriteClassRegion(context, className, GeneratorTokenVisibility.Public);
			WriteClassName(context, className, parentClassName, true, false, string.Empty, string.Empty,
				GeneratorTokenVisibility.Public, GetExcludeDocumentationSection());
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("SubscribeOnControlEvents", true,
				string.Empty, true, string.Empty, subscribeOnControlEvents));
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("UnsubscribeOnControlEvents", true,
				string.Empty, true, string.Empty, unsubscribeOnControlEvents));
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("InitializeEmbeddedProcess", true,
				string.Empty, false, string.Empty, eventProcessCollection));
			// The generated InitializePageSchemaControls calls InitializeEmbeddedProcess only
			// outside design mode.
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("InitializePageSchemaControls", true,
				string.Empty, false, string.Empty, initializePageSchemaControls));
			// Passing false makes control generators emit user-control properties and allows the
			// ScriptManager property to be added.
			AddPageControlsAsProperties(propertyCollection, pageSchema, false);
			AddQueryStringParameters(propertyCollection, pageSchema);
			WritePropertyCollection(context, GeneratorTokenVisibility.Public, propertyCollection);
			if (privateMethodCollection.Count > 0) {
				WriteMethodCollection(context, GeneratorTokenVisibility.Private, privateMethodCollection);
			}
			if (methodCollection.Count > 0) {
				WriteMethodCollection(context, GeneratorTokenVisibility.Protected, methodCollection);
			}
			// AddSchemaMethods receives both lists; anything it puts into customMethods goes into
			// the partial-class user-code region as public methods.
			AddSchemaMethods(pageSchema, parentPageSchema, addMethodCollection, customMethods);
			if (customMethods.Count > 0) {
				WriteCustomRegion(context, RegionTokenType.PartialClassUserCode);
				WriteMethodCollection(context, GeneratorTokenVisibility.Public, customMethods, false);
			}
			// Pages whose parent is the default schema get ThrowClientEvent and AjaxRefresh, which
			// emit client script through the ScriptManager property added by
			// AddPageControlsAsProperties under the same condition.
			if (pageSchema.ParentSchemaUId == pageSchema.PageSchemaManager.GetDefSchemaUId()) {
				addMethodCollection.Add(new CodeGenerator.MethodCollectionItem("ThrowClientEvent", false,
					"string message, params object[] parameters", false, string.Empty,
					new Collection<string> {
					"string key = CopyParameters(parameters);",
					 "ScriptManager.AddScript(\"if (window.opener) { if (window.key) {window.opener.Norlelia.AjaxMethods.ThrowClientEvent(window.key, '\" + message + \"', '\" + key + \"')}}\");"
					 }));
				addMethodCollection.Add(new CodeGenerator.MethodCollectionItem("AjaxRefresh", false, string.Empty,
					false, string.Empty, new Collection<string> {
						"ScriptManager.AddScript(" +
						"\"window.Norlelia.AjaxMethods.ThrowClientEvent(null, null);\");"
					}));
			}
			// The scan stops at the first of the three names it meets, so at most one of these
			// flags becomes true.
			bool containsAddScriptMethod = false;
			bool containsRegisterClientScriptIncludeInternalMethod = false;
			bool containsRegisterClientScriptBlockMethod = false;
			foreach (var methodToken in addMethodCollection) {
				if (string.CompareOrdinal(methodToken.MethodName, "AddScript") == 0) {
					containsAddScriptMethod = true;
					break;
				} else if (string.CompareOrdinal(methodToken.MethodName,
						"RegisterClientScriptIncludeInternal") == 0) {
					containsRegisterClientScriptIncludeInternalMethod = true;
					break;
				} else if (string.CompareOrdinal(methodToken.MethodName, "RegisterClientScriptBlock") == 0) {
					containsRegisterClientScriptBlockMethod = true;
					break;
				}
			}
			// Each script helper is added unless its flag was set; the second argument is false
			// only when the parent resource is named "Page".
			if (!containsAddScriptMethod) {
				addMethodCollection.Add(new CodeGenerator.MethodCollectionItem("AddScript",
					!string.Equals(resource.ParentName, "Page", StringComparison.Ordinal), "string script", false,
					string.Empty, new Collection<string> {
						"this.ScriptManager.AddScript(script);"
					}));
			}
			if (!containsRegisterClientScriptIncludeInternalMethod) {
				addMethodCollection.Add(new CodeGenerator.MethodCollectionItem("RegisterClientScriptIncludeInternal",
					!string.Equals(resource.ParentName, "Page", StringComparison.Ordinal),
					"string key, string resourceName", false, string.Empty,
					new Collection<string> {
					"this.ScriptManager.RegisterClientScriptIncludeInternal(key, resourceName);"
					}));
			}
			if (!containsRegisterClientScriptBlockMethod) {
				addMethodCollection.Add(new CodeGenerator.MethodCollectionItem("RegisterClientScriptBlock",
					!string.Equals(resource.ParentName, "Page", StringComparison.Ordinal),
					"string key, string script", false, string.Empty,
					new Collection<string> {
						"this.ScriptManager.RegisterClientScriptBlock(key, script);"
					}));
			}
			// SetSchemaName is always added, fixing SchemaName to resource.Name, which after
			// GenerateSources is the schema-name macro.
			addMethodCollection.Add(new CodeGenerator.MethodCollectionItem("SetSchemaName", true, string.Empty,
				false, string.Empty,
				new Collection<string> {
					string.Format("SchemaName = \"{0}\";", resource.Name)
				}));
			if (addMethodCollection.Count > 0) {
				WriteMethodCollection(context, GeneratorTokenVisibility.Public, addMethodCollection);
			}
			return true;
		}

		/// <summary>
		/// Turns each own or overriding page parameter into a property that reads the query string
		/// entry of the same name and converts it to the parameter's value type.
		/// </summary>
		private void AddQueryStringParameters(
			Collection<CodeGenerator.PropertyCollectionItem> propertyCollection,
			PageSchema pageSchema) {
			foreach (PageSchemaParameter parameter in pageSchema.Parameters) {
				// Inherited parameters that are not overridden already have a property in the
				// parent class.
				if (parameter.IsInherited && !parameter.IsOverride) {
					continue;
				}
				string typeName = parameter.DataValueType.ValueType.Name;
				// An empty default is treated the same as no default.
				string defValue = string.IsNullOrEmpty(parameter.DefaultValue)
					? null
					: parameter.DefaultValue;
				var propertyMethodBodyString = new Collection<string> {
					string.Format("string value = Request.QueryString[\"{0}\"];", parameter.Name)
				};
				// A required parameter missing from the query string throws ItemNotFoundException
				// with the parameter name; an optional one returns its default instead.
				if (parameter.IsRequired) {
					propertyMethodBodyString.Add("if (value == null) {");
					propertyMethodBodyString.Add(string.Format("\tthrow new ItemNotFoundException(\"{0}\");",
						parameter.Name));
					propertyMethodBodyString.Add("}");
				} else {
					propertyMethodBodyString.Add("if (value == null) {");
					// Defaults by kind: Guid gives an empty Guid or the generated Guid literal,
					// Text gives null or the quoted default, other types go through
					// Convert.To<Type>, e.g. an Int32 default of "5" gives "return
					// Convert.ToInt32(\"5\");".
					if (parameter.DataValueType.ValueType == typeof (Guid)) {
						propertyMethodBodyString.Add(defValue == null
							? "\treturn new Guid();"
							: string.Format("\treturn {0};",
								GeneratorUtilities.GenerateValue(defValue, null, typeof (Guid), 0)));
					} else if (parameter.DataValueType.Name == "Text") {
						propertyMethodBodyString.Add(defValue == null
							? "\treturn null;"
							: string.Format("\treturn \"{0}\";", defValue));
					} else {
						if (defValue == null) {
							propertyMethodBodyString.Add(
								string.Format("\treturn Convert.To{0}(null);", typeName));
						} else {
							propertyMethodBodyString.Add(
								string.Format("\treturn Convert.To{0}(\"{1}\");", typeName, defValue));
						}
					}
					propertyMethodBodyString.Add("}");
				}
				// The final conversion for a present value uses the same three kinds, e.g. Int32
				// gives "return Convert.ToInt32(value);".
				if (parameter.DataValueType.ValueType == typeof (Guid)) {
					propertyMethodBodyString.Add("return new Guid(value);");
				} else if (parameter.DataValueType.Name == "Text") {
					propertyMethodBodyString.Add("return value;");
				} else {
					propertyMethodBodyString.Add(string.Format("return Convert.To{0}(value);", typeName));
				}
				// The "virtual " prefix is put into the type name so that new properties can be
				// overridden by child pages; overriding ones keep the bare type and pass
				// IsOverride instead.
				if (!parameter.IsInherited) {
					typeName = "virtual " + typeName;
				}
				propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(parameter.Name, typeName,
					parameter.IsOverride, propertyMethodBodyString));
			}
		}

		/// <summary>
		/// Returns true only if at least one property was added to the collection during this call,
		/// judged by comparing the count before and after.
		/// </summary>
		private bool AddPageControlsAsProperties(
			Collection<CodeGenerator.PropertyCollectionItem> propertyCollection,
			PageSchema pageSchema, bool generateAsPageSchemaProperty) {
			int propertyCount = propertyCollection.Count;
			foreach (PageControl control in pageSchema.Controls) {
				PageSchemaControlType controlType = pageSchema.PageSchemaControlTypeManager.GetInstanceByName(
					control.GetType().Name);
				PageSchemaControlGenerator codeGenerator = controlType.PageSchemaControlGenerator;
				if (codeGenerator == null) {
					continue;
				}
				codeGenerator.PageSchema = pageSchema;
				codeGenerator.GeneratePageControlsAsProperties(control, controlType, propertyCollection,
					pageSchema.Name, generateAsPageSchemaProperty);
			}
			// The ScriptManager property is only generated for the user control
			// (generateAsPageSchemaProperty false) and only when the parent is the default schema.
			if (!generateAsPageSchemaProperty &&
				pageSchema.ParentSchemaUId == pageSchema.PageSchemaManager.GetDefSchemaUId()) {
				GenerateScriptManagerProperty(propertyCollection);
			}
			// Counting instead of checking for emptiness keeps the result correct when the
			// collection already held items on entry.
			return propertyCollection.Count > propertyCount;
		}

		/// <summary>
		/// Adds a ScriptManager property backed by a _scriptManager field whose getter resolves the
		/// manager once and caches it.
		/// </summary>
		private void GenerateScriptManagerProperty(Collection<CodeGenerator.PropertyCollectionItem> properties) {
			string controlTypeName = "Norlelia.UI.WebControls.Controls.ScriptManager";
			var field = new CodeGenerator.FieldToken("_scriptManager", controlTypeName);
			// Verbatim string in which "" stands for one quote. The getter tries, in order: the
			// cached field, ScriptManager.GetCurrent outside design mode, a ScriptManagerProxy
			// control, then a ScriptManager control; in design mode it creates and adds one,
			// otherwise it throws InvalidOperationException.
			string getMethodBody =
			@"if (this._scriptManager != null) {
					return this._scriptManager;
				}
				if (!this.DesignMode && this.Page != null) {
					this._scriptManager = ScriptManager.GetCurrent(this.Page);
					if (this._scriptManager != null) {
						return this._scriptManager;
					}
				}
				if (this.Page != null) {
					this._scriptManager = ControlUtilities.FindControl(this.Page,
						""Norlelia.UI.WebControls.ScriptManagerProxy"") as ScriptManager;
					if (this._scriptManager != null) {
						return this._scriptManager;
					}
					this._scriptManager = (ScriptManager)ControlUtilities.FindControl(this.Page,
						""Norlelia.UI.WebControls.ScriptManager"");
					if (this.DesignMode && this._scriptManager == null) {
						this._scriptManager = new ScriptManager();
						this.Page.Controls.Add(this._scriptManager);
					}
				}
				if (this._scriptManager == null) {
					throw new InvalidOperationException(""The Norlelia Script Manager Control "" +
						""is missing from this Page."" +
						Environment.NewLine + Environment.NewLine +
						""Please add the following Script Manager tag inside the <body> or "" +
						""<form> of this Page."" +
						Environment.NewLine + Environment.NewLine + ""Example"" +
						Environment.NewLine + Environment.NewLine +
						"" <ext:Script Manager runat=\""server\"" />"");
				}
				return this._scriptManager;";
			properties.Add(new CodeGenerator.PropertyCollectionItem("ScriptManager", controlTypeName,
				new Collection<string> { getMethodBody }, field));
		}

		/// <summary>
		/// Writes the generic events process class for the user control to the context and returns
		/// the body of InitializeEmbeddedProcess; with no events process nothing is written and the
		/// body is empty.
		/// </summary>
		private Collection<string> GeneratePageSchemaEventsProcess(SchemaCodeGeneratorResource<PageSchema> resource,
			GeneratorContext context) {
			PageSchema pageSchema = resource.Item;
			ProcessSchema eventsProcess = pageSchema.EventsProcessSchema;
			var methodBody = new Collection<string>();
			if (eventsProcess == null) {
				return methodBody;
			}
			PageSchemaProcessGenerator codeGenerator =
				(PageSchemaProcessGenerator)pageSchema.PageSchemaManager.GetProcessSchemaGenerator(UserConnection);
			EmbeddedProcessSchema defProcessSchema =
				pageSchema.ProcessSchemaManager.DefEmbeddedProcessSchema;
			// Fills in a missing parent process: first the parent page's events process, then the
			// default embedded process. This changes the schema object itself, not a copy made
			// here.
			if (eventsProcess.ParentSchema == null) {
				if (pageSchema.ParentSchema != null) {
					eventsProcess.ParentSchema = pageSchema.ParentSchema.EventsProcessSchema;
				}
				if (eventsProcess.ParentSchema == null) {
					eventsProcess.ParentSchema = defProcessSchema;
				}
			}
			string procParentName, procParentFullName;
			// A process derived from the default embedded process uses that class's real name and
			// namespace; any other parent is referred to through the parent-name macro with the
			// <TPage> type argument, in this generator's namespace.
			if (eventsProcess.ParentSchema.UId.Equals(defProcessSchema.UId)) {
				procParentName = eventsProcess.ParentSchema.Name;
				procParentFullName = eventsProcess.ParentSchema.GetType().Namespace +
					"." + procParentName;
			} else {
				procParentName = GetParentEventsProcessSchemaName(eventsProcess) + "<TPage>";
				procParentFullName = Namespace + "." + procParentName;
			}
			// The process class is generic over TPage, constrained to
			// <Namespace>.<Name>SchemaUserControl, e.g. namespace N gives
			// "N.{name}SchemaUserControl" with the resource name in place of {name}.
			var userControlEventProcessResource = new SchemaCodeGeneratorResource<ProcessSchema> {
				Item = eventsProcess,
				Name = GetEventsProcessSchemaName(pageSchema),
				ParentName = procParentName,
				ParentFullName = procParentFullName,
				IsGeneric = true,
				GenericConstraint = string.Format(
					"{1}.{0}SchemaUserControl", resource.Name, Namespace),
				ParentGenericConstraint = eventsProcess.ParentSchema == null ? "Page" : resource.ParentName,
				GenericTypeParameter = "TPage"
			};
			codeGenerator.WriteProcessCode(context, userControlEventProcessResource,
				GeneratorTokenVisibility.Public);

			// The process is keyed by the page's InstanceId joined with the container's UniqueID,
			// so each container on each page instance has its own process.
			methodBody.Add("var instanceId = ((Norlelia.UI.WebControls.Page)Page).InstanceId.ToString();");
			methodBody.Add("string processUId = instanceId + PageContainer.UniqueID;");
			methodBody.Add("var process = (" + userControlEventProcessResource.Name + ")" +
				"UserConnection.ProcessEngine.FindProcessByUId(processUId);");
			// A new process is created, registered with the process engine, executed once and has
			// its property data stored.
			methodBody.Add("if (process == null) {");
			methodBody.Add("\tprocess = new " + userControlEventProcessResource.Name +
				"(UserConnection);");
			methodBody.Add("\tprocess.Page = this;");
			methodBody.Add("\tProcess = process;");
			methodBody.Add("\tUserConnection.ProcessEngine.SetProcess(process);");
			methodBody.Add("\tprocess.Execute(UserConnection);");
			methodBody.Add("\tUserConnection.ProcessEngine.SetProcessPropertiesData(process);");
			// An existing process is not executed again; it gets a fresh executing context and is
			// rebound to the current page before being registered.
			methodBody.Add("} else {");
			methodBody.Add("\tprocess.InternalContext = new ProcessExecutingContext(UserConnection) {");
			methodBody.Add("\t\tProcess = process");
			methodBody.Add("\t};");
			methodBody.Add("\tprocess.Page = this;");
			methodBody.Add("\tProcess = process;");
			methodBody.Add("\tUserConnection.ProcessEngine.SetProcess(process);");
			methodBody.Add("}");

			return methodBody;
		}

		/// <summary>
		/// For pages with an events process, adds a Create&lt;Name&gt;EventsProcessSchema method
		/// and a call to it in InitializeEventsProcessSchema, which assigns EventsProcessSchema.
		/// </summary>
		private void WritePageSchemaEventsProcess(PageSchema schema,
			PageSchema parentSchema, Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
			CodeGenerator.MethodCollectionItem initializeEventProcessMethod) {
			if (schema.EventsProcessSchema == null) {
				return;
			}
			// The name uses the schema-name macro, e.g. "Create" + macro + "EventsProcessSchema".
			string createEventProcessMethodName = "Create" + GetEventsProcessSchemaName(schema) + "Schema";
			initializeEventProcessMethod.MethodBody.Add(
				"EventsProcessSchema = " + createEventProcessMethodName + "();");
			var createEventProcessMethodBody = new Collection<string>();
			string createEventProcessStatement = "var schema = new " + GetEventsProcessSchemaName(schema);
			createEventProcessStatement += "Schema(ProcessSchemaManager, this);";
			createEventProcessMethodBody.Add(createEventProcessStatement);
			createEventProcessMethodBody.Add("schema.InitializePrimaryInfo();");
			createEventProcessMethodBody.Add("return schema;");
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(createEventProcessMethodName, false,
				"EmbeddedProcessSchema", string.Empty, false, string.Empty, createEventProcessMethodBody));
		}

		/// <summary>
		/// The argument is not read; the result is always the schema-name macro followed by
		/// "EventsProcess", the same macro GenerateSources puts into resource.Name.
		/// </summary>
		private string GetEventsProcessSchemaName(PageSchema pageSchema) {
			return CodeGenerator.SchemaNameMacros + "EventsProcess";
		}

		private string GetParentEventsProcessSchemaName(ProcessSchema process) {
			return CodeGenerator.ParentSchemaNameMacros + "EventsProcess";
		}

		/// <summary>
		/// Two constructors are generated: one taking a PageSchemaManager and a copy constructor
		/// taking the same schema type, which the generated Clone method calls.
		/// </summary>
		private Collection<CodeGenerator.BaseMethodCollectionItem> GetConstructorCollection(
			string pageSchemaTypeName) {
			return new Collection<CodeGenerator.BaseMethodCollectionItem> {
				new CodeGenerator.BaseMethodCollectionItem("PageSchemaManager pageSchemaManager", true,
						"pageSchemaManager"),
				new CodeGenerator.BaseMethodCollectionItem(pageSchemaTypeName + " source", true, "source")
			};
		}

		#endregion

		#region Methods: Protected

		protected override SchemaCodeGeneratorSourceConfiguration<PageSchema> CreateSchemaSourceConfiguration() {
			return new SchemaCodeGeneratorSourceConfiguration<PageSchema> {
				OutputExtension = ".cs"
			};
		}

		/// <summary>
		/// Writes the members of the schema class. PageSchemaClass and PageSchemaClassStub write
		/// control properties, initialization methods, the user control class and the events
		/// process class; Both writes only constructors and the public methods, since those parts
		/// already went into the stub.
		/// </summary>
		protected override void WriteSchemaClassBody(GeneratorContext context,
			SchemaCodeGeneratorResource<PageSchema> resource, GeneratorTokenVisibility sourceVisibility) {
		var pageSchema = resource.Item;
			PageSchema parentPageSchema = pageSchema.ParentSchema ?? pageSchema.PageSchemaManager.GetInstanceByName(resource.ParentName);
			_pageSchemaName = resource.Name;
			string pageSchemaTypeName = resource.Name + "Schema";
			// In stub mode the type name gets the "Stub" suffix, so constructors and Clone use the
			// stub class name.
			if (PageSchemaGenerationMode == PageSchemaGenerationMode.PageSchemaClassStub) {
				pageSchemaTypeName += "Stub";
			}
			if (PageSchemaGenerationMode != PageSchemaGenerationMode.Both) {
				var propertyCollection = new Collection<CodeGenerator.PropertyCollectionItem>();
				if (AddPageControlsAsProperties(propertyCollection, pageSchema, true)) {
					WritePropertyCollection(context, GeneratorTokenVisibility.Public, propertyCollection);
				}
			}
			WriteConstructorCollection(context, pageSchemaTypeName, GeneratorTokenVisibility.Public,
				GetConstructorCollection(pageSchemaTypeName));
			var methodCollection = new Collection<CodeGenerator.MethodCollectionItem>();
			// WriteInitializeMethods must run first: the two lookups below rely on the items it
			// adds to _protectedMethods.
			if (PageSchemaGenerationMode != PageSchemaGenerationMode.Both) {
				WriteInitializeMethods(resource, pageSchema, parentPageSchema, _protectedMethods);
				CodeGenerator.MethodCollectionItem initializeEventProcessMethod =
					CollectionUtilities.Find(_protectedMethods,
					(item) => item.MethodName == "InitializeEventsProcessSchema");
				WritePageSchemaEventsProcess(pageSchema, parentPageSchema, _protectedMethods,
					initializeEventProcessMethod);
				// _initControlsMethod is set before WritePageSchemaControls passes this generator
				// to the control generators, and the two calls below are appended after whatever
				// those generators add.
				_initControlsMethod = CollectionUtilities.Find(_protectedMethods,
					(item) => item.MethodName == "InitializeControls");
				WritePageSchemaControls(pageSchema, parentPageSchema, _protectedMethods, _initControlsMethod);
				_initControlsMethod.MethodBody.Add("SetControlsDefInheritance(UId);");
				_initControlsMethod.MethodBody.Add("InitializeLocalizableValues();");
				AddSchemaClassMethods(pageSchema, parentPageSchema, _protectedMethods);
				WriteMethodCollection(context, GeneratorTokenVisibility.Private, _privateMethods);
				WriteMethodCollection(context, GeneratorTokenVisibility.Protected, _protectedMethods);
			}
			// CreateUserControl is left out of the stub, so it is written in the class that is not
			// a stub.
			if (PageSchemaGenerationMode != PageSchemaGenerationMode.PageSchemaClassStub) {
				string pageSchemaUserControlName = string.Format("{0}SchemaUserControl", resource.Name);
				var createUserControlMethodBody = new Collection<string> {
					string.Format("return new {0}();", pageSchemaUserControlName)
				};
				methodCollection.Add(new CodeGenerator.MethodCollectionItem("CreateUserControl", true,
						"PageSchemaUserControl", string.Empty, false, string.Empty,
						createUserControlMethodBody));
			}
			// Clone uses the copy constructor from GetConstructorCollection, e.g. "return new
			// {name}Schema(this);" with the resource name in place of {name}.
			var cloneMethodBody = new Collection<string> {
				string.Format("return new {0}(this);", pageSchemaTypeName)
			};
			methodCollection.Add(
				new CodeGenerator.MethodCollectionItem("Clone", true, "object", string.Empty, false,
					string.Empty, cloneMethodBody));
			AddGetParentRealUIdsMethod(methodCollection, pageSchema.RealUId);
			CodeGenerator.MethodCollectionItem createEventsProcessMethod =
				new CodeGenerator.MethodCollectionItem("CreateEventsProcess", true, "EmbeddedProcess",
				"UserConnection userConnnection", false,
				string.Empty, new Collection<string> {
					"return ",
					string.Format("new {0}(userConnnection);", GetEventsProcessSchemaName(pageSchema))
				});
			// Only a page with an events process has the "<Name>EventsProcess" class to create.
			if (pageSchema.EventsProcessSchema != null) {
				methodCollection.Add(createEventsProcessMethod);
			}
			WriteMethodCollection(context, GeneratorTokenVisibility.Public, methodCollection);
			// The user control class and the events process class are written only once per
			// schema, in the same pass that wrote the initialization methods.
			if (PageSchemaGenerationMode != PageSchemaGenerationMode.Both) {
				GenerateAscxCodeSource(resource, context);
				WriteEventProcessInContext(pageSchema, context);
			}
			// Closes two tokens still open in the context after the class body has been written.
			context.CloseOpenedTokens(2);
		}

		/// <summary>
		/// Adds a fixed set of namespaces, then the usings of the page's events process so the
		/// process code written into the same file compiles.
		/// </summary>
		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection,
			PageSchema schema) {
			commonUsingCollection.Add("System");
			commonUsingCollection.Add("System.Collections.Generic");
			commonUsingCollection.Add("System.Collections.ObjectModel");
			commonUsingCollection.Add("System.ComponentModel");
			commonUsingCollection.Add("System.Drawing");
			commonUsingCollection.Add("System.Globalization");
			commonUsingCollection.Add("System.Web.UI.WebControls");
			commonUsingCollection.Add("Norlelia.Common");
			commonUsingCollection.Add("Norlelia.Core");
			commonUsingCollection.Add("Norlelia.Core.DB");
			commonUsingCollection.Add("Norlelia.Core.Entities");
			commonUsingCollection.Add("Norlelia.Core.Process");
			commonUsingCollection.Add("Norlelia.Core.Process.Configuration");
			commonUsingCollection.Add("Norlelia.UI.WebControls");
			commonUsingCollection.Add("Norlelia.UI.WebControls.Controls");
			commonUsingCollection.Add("Norlelia.UI.WebControls.Utilities");
			commonUsingCollection.Add("Newtonsoft.Json");
			commonUsingCollection.Add("Newtonsoft.Json.Linq");
			if (schema.EventsProcessSchema == null) {
				return;
			}
			ProcessSchema pageProcessSchema = schema.EventsProcessSchema;
			// A using already in the list is only added again in its aliased form, if it has an
			// alias; others are added as "Alias = Name", joined by ConcatIfNotEmpty.
			foreach (SchemaUsing usingItem in pageProcessSchema.Usings) {
				if (commonUsingCollection.Contains(usingItem.Name)) {
					if (!string.IsNullOrEmpty(usingItem.Alias)) {
						commonUsingCollection.Add(StringUtilities.ConcatIfNotEmpty(new[] {
							usingItem.Alias,
							usingItem.Name
						}, " = "));
					}
					continue;
				}
				commonUsingCollection.Add(
					StringUtilities.ConcatIfNotEmpty(new[] {
								usingItem.Alias,
								usingItem.Name
							}, " = "));
			}
		}

		/// <summary>
		/// Writes the events process class that is not generic for a page schema, choosing the
		/// default embedded process as parent when the parent is missing, is the process default
		/// schema or is the default embedded schema.
		/// </summary>
		protected override void WriteInternalProcessSchemaInContext(ProcessBasedSchema schema,
			GeneratorContext context) {
			var codeGenerator = schema.SchemaManager.GetProcessSchemaGenerator(UserConnection);
			var parentSchema = schema.EventsProcessSchema.ParentSchema;
			string parentProcessSchemaName;
			string parentProcessSchemaFullName;
			var defProcessSchema = ProcessSchemaManager.DefEmbeddedProcessSchema;
			if (parentSchema == null || parentSchema.UId.Equals(ProcessSchemaManager.DefSchema.UId) ||
					parentSchema.UId.Equals(defProcessSchema.UId)) {
				parentProcessSchemaName = defProcessSchema.Name;
				parentProcessSchemaFullName = defProcessSchema.GetType().Namespace + "." + parentProcessSchemaName;
			} else {
				parentProcessSchemaName = CodeGenerator.ParentSchemaNameMacros + "EventsProcess";
				parentProcessSchemaFullName = Namespace + "." + parentProcessSchemaName;
			}
			var eventProcessResource = new SchemaCodeGeneratorResource<ProcessSchema> {
				Item = schema.EventsProcessSchema,
				Name = GetEventsProcessSchemaName(schema as PageSchema),
				ParentName = parentProcessSchemaName,
				ParentFullName = parentProcessSchemaFullName
			};
			// This class has the same name as the generic <TPage> class written by
			// GenerateAscxCodeSource; C# keeps them apart by their number of type parameters.
			codeGenerator.WriteSchemaSourceInContext(eventProcessResource, context, GeneratorTokenVisibility.Public);
		}

		/// <summary>
		/// Links the events process to the parent page's events process when its ParentSchemaUId
		/// names that process, applies inherited defaults, writes the class and closes two context
		/// tokens.
		/// </summary>
		protected void WriteEventProcessInContext(PageSchema schema, GeneratorContext context) {
			if (schema.EventsProcessSchema == null) {
				return;
			}
			// FindInstanceByUId is used as a fallback, so a parent that cannot be found leaves the
			// process link unchanged.
			PageSchema parentPageSchema = schema.ParentSchema;
			if (parentPageSchema == null) {
				parentPageSchema = schema.PageSchemaManager.FindInstanceByUId(schema.ParentSchemaUId);
			}
			if (parentPageSchema != null && parentPageSchema.EventsProcessSchema != null) {
				if (parentPageSchema.EventsProcessSchema.UId.Equals(schema.EventsProcessSchema.ParentSchemaUId)) {
					schema.EventsProcessSchema.ParentSchema = parentPageSchema.EventsProcessSchema;
				}
			}
			schema.EventsProcessSchema.SetDefInheritance();
			WriteInternalProcessSchemaInContext(schema, context);
			context.CloseOpenedTokens(2);
		}

		/// <summary>
		/// Writes one schema class: region, documentation, attributes, the class header with
		/// optional generic parameter and constraint, then the body for the current mode.
		/// </summary>
		protected void WriteSchemaSource(SchemaCodeGeneratorResource<PageSchema> resource,
			GeneratorContext context, GeneratorTokenVisibility sourceVisibility,
			string className, string parentClassName) {
			WriteClassRegion(context, className, sourceVisibility);
			WriteSchemaClassDocumentation(context, resource);
			WriteSchemaClassAttributes(context, resource.Item);
			WriteClassName(context, className, parentClassName, false, resource.IsGeneric, resource.GenericTypeParameter,
					resource.GenericConstraint, sourceVisibility, null);
			WriteSchemaClassBody(context, resource, sourceVisibility);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Turns a design-time property value into C# source text. Null becomes "null", Standard
		/// and Mixed values are serialized as JSON, and Numeric values must be boxed doubles and
		/// are written in invariant culture, so 1.5 gives "1.5".
		/// </summary>
		public static string GenerateValue(DesignModePropertyDescriptor propertyDescriptor, object value,
				PageSchema pageSchema, string controlName, UserConnection userConnection) {
			if (value == null) {
				return "null";
			}
			PropertyType propertyType = propertyDescriptor.PropertyType;
			switch (propertyType) {
				case PropertyType.Standard:
				case PropertyType.Mixed:
					return Json.Json.Serialize(value);
				case PropertyType.Numeric:
					var doubleValue = (double)value;
					return doubleValue.ToString(CultureInfo.InvariantCulture);
			}
			// A Unit is written as a call on Unit named after its unit type, e.g. 100 pixels gives
			// "System.Web.UI.WebControls.Unit.Pixel(100)".
			if (propertyDescriptor.ExtendedPropertyType == typeof(Unit)) {
				var unitValue = (Unit)value;
				return string.Format("System.Web.UI.WebControls.Unit.{0}({1})", unitValue.Type,
					unitValue.Value.ToString(CultureInfo.InvariantCulture));
			}
			// Colors are written with alpha fixed at 0 and the RGB parts kept, e.g. red gives
			// "System.Drawing.Color.FromArgb(0,255,0,0)".
			if (propertyDescriptor.ExtendedPropertyType == typeof(System.Drawing.Color)) {
				var colorValue = (System.Drawing.Color)value;
				return string.Format("System.Drawing.Color.FromArgb(0,{0},{1},{2})", colorValue.R,
					colorValue.G, colorValue.B);
			}
			if (propertyDescriptor.PropertyInfo.PropertyType == typeof(ControlImage)) {
				var imageValue = value as ControlImage;
				var result = new StringBuilder("new ControlImage {");
				// An image whose Source is the default value is written as an empty initializer.
				// ControlImage.Source is a ControlImageSource, not a ControlImageType.
				if (imageValue.Source == default(ControlImageSource)) {
					return result.Append("}").ToString();
				}
				result.AppendLine();
				// Writes only properties that differ from their declared default; LocalizableImage
				// properties and ImageHash are skipped here, and ImageHash is written last without
				// a trailing comma.
				foreach (var property in propertyDescriptor.ClassDescriptor.Properties) {
					if (property.PropertyInfo.PropertyType == typeof(LocalizableImage) ||
						property.Name.Equals("ImageHash")) {
						continue;
					}
					object propertyValue = value.GetPropertyValue(property.Name);
					bool writeProperty = !Equals(propertyValue, property.DefValue);
					if (writeProperty) {
						result.AppendLine(string.Format("\t\t\t\t{0} = {1},", property.Name,
							GeneratorUtilities.GenerateValue(propertyValue)));
					}
				}
				// The user connection is set before ImageHash is read, so the hash is obtained
				// with the caller's connection.
				imageValue.UserConnection = userConnection;
				string imageHash = imageValue.ImageHash;
				var imageHashProperty = propertyDescriptor.ClassDescriptor.Properties.GetByName("ImageHash");
				result.AppendLine(string.Format("\t\t\t\t{0} = {1}",
					imageHashProperty.Name, GeneratorUtilities.GenerateValue(imageHash)));
				result.Append("\t\t\t}");
				return result.ToString();
			}
			// Remaining types use ToString: enums are prefixed with their full type name, Guids go
			// through GeneratorUtilities, strings are JSON-quoted and anything else is written as
			// is.
			var stringValue = value.ToString();
			if (propertyDescriptor.PropertyInfo.PropertyType.IsEnum) {
				return propertyDescriptor.PropertyInfo.PropertyType.FullName + "." + stringValue;
			} else if (propertyDescriptor.PropertyInfo.PropertyType == typeof(Guid)) {
				return GeneratorUtilities.GenerateValue(stringValue, null, typeof(Guid), 0);
			} else {
				if (propertyDescriptor.PropertyInfo.PropertyType == typeof(string)) {
					stringValue = Json.Json.Serialize(stringValue);
				}
				if (propertyDescriptor.PropertyInfo.PropertyType == typeof(bool)) {
					stringValue = Json.Json.Serialize(stringValue);
				}
				return stringValue;
			}
		}

		/// <summary>
		/// Writes the page schema. If a design item or control named &lt;Name&gt;Schema exists, a
		/// "Stub" class is written first in stub mode and the mode is then left at Both, so the
		/// main class derives from the stub; otherwise the main class derives from the parent
		/// schema.
		/// </summary>
		public override void WriteSchemaSourceInContext(SchemaCodeGeneratorResource<PageSchema> resource,
				GeneratorContext context, GeneratorTokenVisibility sourceVisibility) {
			IDesignItem designItem = resource.Item.FindDesignItemByName(resource.Item.TopLevelControl.Name,
				resource.Item.Name + "Schema");
			PageControl pageControl = resource.Item.FindPageControlByName(resource.Item.Name + "Schema");
			if (designItem != null || pageControl != null) {
				PageSchemaGenerationMode = PageSchemaGenerationMode.PageSchemaClassStub;
				WriteSchemaSource(resource, context, sourceVisibility, resource.SchemaName + "Stub", resource.ParentSchemaName);
				PageSchemaGenerationMode = PageSchemaGenerationMode.Both;
			}
		var schemaParentClassName = PageSchemaGenerationMode == PageSchemaGenerationMode.Both
					? Namespace + "." + resource.SchemaName + "Stub"
					: resource.ParentSchemaFullName;
			WriteSchemaSource(resource, context, sourceVisibility, resource.SchemaName, schemaParentClassName);
		}

		public override EntityCollection GenerateSources(
			SchemaCodeGeneratorResource<PageSchema> resource) {
		resource.SourceName = resource.Name;
			// The real name is kept in SourceName and replaced by the schema-name macro, which the
			// generated names built from resource.Name then carry.
			resource.Name = CodeGenerator.SchemaNameMacros;
			PageSchema schema = resource.Item;
			// A schema that extends a parent other than the base schema refers to its parent
			// through the parent-name macro in this generator's namespace.
			if (schema.ExtendParent && schema.ParentSchemaUId != PageSchema.BaseSchemaUId) {
				resource.ParentName = CodeGenerator.ParentSchemaNameMacros;
				resource.ParentFullName = Namespace + "." + resource.ParentName;
			}
			return base.GenerateSources(resource);
		}

	#endregion

	}

	#endregion
}
