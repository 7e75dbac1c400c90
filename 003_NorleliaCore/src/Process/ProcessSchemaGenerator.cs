/*
 * Turns a process schema into C# source text: it builds method bodies, properties, fields and
 * initializer lines as strings and adds them to the collections passed in by the caller. Formula
 * task bodies go through a chain of regex passes that replace lookup, system variable, system
 * setting and parameter macros with C# expressions, and then make division and decimal literals
 * use decimal. Flow nodes such as user tasks, sub-processes, conditional flows and tokens each
 * become a lazily created property whose object is hooked to OnExecuted. Parameter values mapped
 * from other elements become Func lambdas over the generated process, and the field names come
 * from one shared naming rule so that declarations and initializers line up.
 */
namespace Norlelia.Core.Process
{
	#region Namespace Imports

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using Common;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#endregion

	/// <summary>
	/// Generator code members of a class derived from the <see cref="ProcessSchema"/>.
	/// </summary>
	public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema>
	{

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessSchemaGenerator"/> class.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="namespaceName">Name of the namespace.</param>
		public ProcessSchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		#endregion

		#region Fields: Protected

		/// <summary>
		/// The constant of serialize base method body.
		/// </summary>
		protected const string WriteSerializeMethodBodyCallBaseMethod =
			"Dictionary<string, object> processData = base.Serialize();";

		/// <summary>
		/// The constant of deserialize base method body.
		/// </summary>
		protected const string WriteDeserializeMethodBodyCallBaseMethod = "base.Deserialize(processData);";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Backing field for Compressor, created on first access and then reused by this generator
		/// instance.
		/// </summary>
		private CompressionUtilities _compressor;

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets a value indicating whether this instance is current SchemaCodeGenerator is ProcessSchemaGenerator class.
		/// </summary>
		private bool IsEmbeddedProcessSchemaGenerator => this is EmbeddedProcessSchemaGenerator;

		/// <summary>
		/// Gets the regex property name parser.
		/// </summary>
		public static Regex RegexPropertyNameParser => _regexPropertyNameParser;

		/// <summary>
		/// Gets the regex parameter macros.
		/// </summary>
		public static Regex RegexParameterMacros => _regexParameterMacros;

		/// <summary>
		/// Gets the regex system variable macros.
		/// </summary>
		public static Regex RegexSysVariableMacros => _regexSysVariableMacros;

		/// <summary>
		/// Gets the regex system settings macros.
		/// </summary>
		public static Regex RegexSysSettingsMacros => _regexSysSettingsMacros;

		/// <summary>
		/// Gets the regex look up value macros.
		/// </summary>
		public static Regex RegexLookupValueMacros => _regexLookupValueMacros;

		/// <summary>
		/// Gets the regular expression const string.
		/// </summary>
		public static Regex RegexConstString => _regexConstString;

		/// <summary>
		/// Gets or sets the without process code.
		/// </summary>
		public bool WithoutProcessCode { get; set; }

		/// <summary>
		/// Gets the exemplar of compress utilities.
		/// </summary>
		public CompressionUtilities Compressor => _compressor ?? (_compressor = new CompressionUtilities());

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns a C# expression that rebuilds a Color, Point or Size, and null for any other
		/// type. Numbers are written with the invariant culture, so the text is valid C# under any
		/// current culture; for example Point(3, -4) gives "new Point(3, -4)". value must not be
		/// null, because GetType is called on it.
		/// </summary>
		private static string GenerateExtendedTypeValue(object value) {
			Type dataType = value.GetType();
			if (dataType == typeof(Color)) {
				string argb = ((Color)value).ToArgb().ToString(CultureInfo.InvariantCulture);
				return "Color.FromArgb(" + argb + ")";
			}
			if (dataType == typeof(Point)) {
				var point = (Point)value;
				return "new Point(" + point.X.ToString(CultureInfo.InvariantCulture) + ", " +
						point.Y.ToString(CultureInfo.InvariantCulture) + ")";
			}
			if (dataType == typeof(Size)) {
				var size = (Size)value;
				return "new Size(" + size.Width.ToString(CultureInfo.InvariantCulture) + ", " +
						size.Height.ToString(CultureInfo.InvariantCulture) + ")";
			}
			return null;
		}

		/// <summary>
		/// Builds a meta path for a parameter from the "Parameter" and "Element" templates, which
		/// metaPathTemplates must contain. parameterId must be a valid Guid string, because the
		/// Guid constructor rejects any other text. If the parameter or element cannot be found,
		/// the result is an empty string.
		/// </summary>
		private string GetParameterMetaPath(ProcessSchema schema, string parameterId, string elementId,
				Dictionary<string, string> metaPathTemplates) {
			var parameterUId = new Guid(parameterId);
			// With no element, the parameter is looked up among the schema parameters and then
			// among the execution contexts, and the parsed Guid is put into the template.
			if (string.IsNullOrEmpty(elementId)) {
				ProcessSchemaParameter parameter = FindParameter(parameterUId, schema);
				if (parameter != null) {
					return string.Format(metaPathTemplates["Parameter"], parameterUId);
				}
				return string.Empty;
			}
			var elementUId = new Guid(elementId);
			var element = schema.FindBaseElementByUId(elementUId) as IParametrizedProcessSchemaElement;
			// The element must exist and accept parameters; otherwise, or when it lacks the
			// parameter, the path cannot be built.
			if (element == null) {
				return string.Empty;
			}
			if (element.Parameters.FindByUId(parameterUId) == null) {
				return string.Empty;
			}
			// The element part and the parameter part are joined with a dot. Here the raw id
			// strings are inserted as passed in, not the parsed Guids.
			return StringUtilities.ConcatIfNotEmpty(new[] {
					string.Format(metaPathTemplates["Element"], elementId),
					string.Format(metaPathTemplates["Parameter"], parameterId)}, ".");
		}

		/// <summary>
		/// Adds a bool method named "&lt;Name&gt;Execute(ProcessExecutingContext context)" for each
		/// formula task and for each script task that is not inherited. Other flow elements add
		/// nothing.
		/// </summary>
		private void WriteProcessUserDefinedMethods(ProcessSchema processSchema,
				Collection<MethodCollectionItem> methodCollection) {
			foreach (ProcessSchemaFlowElement element in processSchema.GetFlowElements()) {
				var formulaTask = element as ProcessSchemaFormulaTask;
				if (formulaTask != null) {
					string propertyMetaPath = GetSchemaMetaPath(processSchema, formulaTask.ResultParameterMetaPath);
					// The formula result is first stored in a local variable and then cast to the
					// target property's CLR type when assigned, so the formula expression can have
					// a wider type. For example, the property path "A.B" gives the local
					// "localA_B".
					string propertyPath = GetPropertyPathByMetaPath(new ProcessSchemaParameter(processSchema),
						propertyMetaPath, false, true);
					string propertyName = "local" + propertyPath.Replace('.', '_');
					string propertyTypeName = GetPropertyTypeByMetaPath(processSchema, propertyMetaPath).ToString();
					Collection<string> methodBody = new Collection<string> {
						"var " + propertyName + " = " + ConvertFormulaTaskBodyToCode(processSchema, formulaTask.Body) + ";",
						propertyPath + " = (" + propertyTypeName + ")" + propertyName + ";",
						"return true;"
					};
					methodCollection.Add(new MethodCollectionItem(formulaTask.Name + "Execute", false, "bool",
						"ProcessExecutingContext context", false, string.Empty, methodBody));
					// Skips the script task check for an element already handled as a formula
					// task.
					continue;
				}
				var scriptTask = element as ProcessSchemaScriptTask;
				if (scriptTask != null && !scriptTask.IsInherited) {
					// An empty script body becomes "return true;", so the generated method still
					// compiles and reports success.
					Collection<string> methodBody = new Collection<string> {
						string.IsNullOrEmpty(scriptTask.Body) ? "return true;" : scriptTask.Body
					};
					methodCollection.Add(new MethodCollectionItem(scriptTask.Name + "Execute", false, "bool",
						"ProcessExecutingContext context", false, string.Empty, methodBody));
				}
			}
		}

		/// <summary>
		/// Rewrites the formula text in a fixed order: lookup values, system variables, system
		/// settings and parameters, then decimal conversion outside string constants. Each pass
		/// matches against a snapshot of the current text. StringBuilder.Replace swaps every
		/// occurrence of the matched macro, so repeated macros are all handled by their first
		/// match.
		/// </summary>
		private string ConvertFormulaTaskBodyToCode(ProcessSchema processSchema, string formulaTaskBody) {
			var formulaTaskCodeStringBuilder = new StringBuilder(formulaTaskBody);
			foreach (Match match in RegexLookupValueMacros.Matches(formulaTaskCodeStringBuilder.ToString())) {
				// The group count check tests the shape of the pattern. A lookup macro is replaced
				// only when its second group parses as a Guid, and any other lookup macro stays in
				// the text.
				if (match.Groups.Count == 3) {
					string lookupIdParameterValue = match.Groups[2].Value;
					Guid lookupIdGuid;
					if (Guid.TryParse(lookupIdParameterValue, out lookupIdGuid)) {
						// Обычный [{#LookupValue(id - value)#}] соответствует NewGuid("id")
						formulaTaskCodeStringBuilder.Replace(match.Value, "new Guid(\"" + lookupIdParameterValue + "\")");
					}
				}
			}
			foreach (Match match in RegexSysVariableMacros.Matches(formulaTaskCodeStringBuilder.ToString())) {
				if (match.Groups.Count == 2) {
					// The generated code reads the system value at run time and casts it to the
					// full CLR type name of the value's type.
					SystemValue sysVar = UserConnection.SystemValueManager.GetInstanceByName(match.Groups[1].Value);
					// Cast к типу SystemValue.ValueType
					formulaTaskCodeStringBuilder.Replace(match.Value, "(" + sysVar.ValueType.ValueType.ToString() + ")"
						+ "UserConnection.SystemValueManager.GetValue(UserConnection, \"" + sysVar.Name + "\")");
				}
			}
			// Each setting macro runs a query on SysSettings for the ValueTypeName of that code,
			// one query per match. The executor from EnsureDBConnection is disposed right after
			// the scalar read.
			foreach (Match match in RegexSysSettingsMacros.Matches(formulaTaskCodeStringBuilder.ToString())) {
				if (match.Groups.Count == 2) {
					string sysSettingCode = match.Groups[1].Value;
					// Запрос типа системной настройки
					var selectQuery = new Select(UserConnection)
						.Distinct()
						.Column("ValueTypeName")
						.From("SysSettings")
						.Where("Code").IsEqual(new QueryParameter("Code", sysSettingCode));
					string columnValue;
					using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
						columnValue = selectQuery.ExecuteScalar<string>(dbExecutor);
					}
					// A missing or empty type name stops generation with a localized
					// ItemNotFoundException that includes the setting code.
					if (string.IsNullOrEmpty(columnValue)) {
						throw new ItemNotFoundException(string.Format(new LocalizableString(
							"Norlelia.Core", "SysSettings.Exception.Settings.ByCodeNotFound"), sysSettingCode));
					}
					// Если тип системной настройки найден, вычисляем тип в единице UserConnection
					DataValueType settingDataValueType = UserConnection.DataValueTypeManager.GetInstanceByName(columnValue);
					// Cast к типу установленному в системной настройке
					formulaTaskCodeStringBuilder.Replace(match.Value, "("
						+ settingDataValueType.ValueType.ToString() + ")"
						+ "SysSettings.GetValue(UserConnection, \"" + sysSettingCode + "\")");
				}
			}
			// Parameter macros become the property path in parentheses, so member access or
			// operators written after them bind to the whole path.
			foreach (Match match in RegexParameterMacros.Matches(formulaTaskCodeStringBuilder.ToString())) {
				if (match.Groups.Count == 2) {
					string propertyName = GetPropertyPathByMetaPath(new ProcessSchemaParameter(processSchema),
						match.Groups[1].Value, false, false);
					// Cast к типу параметра или тегу Element(xxx)
					formulaTaskCodeStringBuilder.Replace(match.Value, "(" + propertyName + ")");
				}
			}
			// Splits the code around string constants: text between constants goes through
			// ConvertToDecimalsInCode, and each constant (group 1) is copied unchanged. This keeps
			// slashes and digits inside string literals from being rewritten.
			var resultStringBuilder = new StringBuilder();
			string formulaTaskCode = formulaTaskCodeStringBuilder.ToString();
			int lastMatchEndingPosition = 0;
			foreach (Match match in RegexConstString.Matches(formulaTaskCode)) {
				if (match.Groups.Count == 2) {
					string codeToConvert = formulaTaskCode.Substring(lastMatchEndingPosition,
						match.Groups[1].Index - lastMatchEndingPosition);
					if (codeToConvert.Length > 0) {
						resultStringBuilder.Append(ConvertToDecimalsInCode(codeToConvert));
					}
					resultStringBuilder.Append(match.Groups[1].Value);
					// Tracking the end of group 1 tells the next segment where to start. Text
					// after the last constant is converted at the end.
					lastMatchEndingPosition = match.Groups[1].Index + match.Groups[1].Length;
				}
			}
			if (lastMatchEndingPosition < formulaTaskCode.Length) {
				resultStringBuilder.Append(ConvertToDecimalsInCode(formulaTaskCode.Substring(lastMatchEndingPosition)));
			}
			return resultStringBuilder.ToString();
		}

		/// <summary>
		/// Inserts "(decimal)" after each slash that is followed by a character other than a slash,
		/// then adds the m suffix to literals of the form digit, dot, digits. For example, "1.5/x"
		/// becomes "1.5m/(decimal)x", and "7/2" becomes "7/(decimal)2", which evaluates to 3.5
		/// rather than the integer 3.
		/// </summary>
		private string ConvertToDecimalsInCode(string code) {
			return Regex.Replace(Regex.Replace(code, @"/([^/])", "/(decimal)$1"), @"(\d\.\d+)", "$1m");
		}

		/// <summary>
		/// Resolves the CLR type that a dot-separated meta path points to. Returns null for an
		/// empty path or when the path names no parameter.
		/// </summary>
		private Type GetPropertyTypeByMetaPath(ProcessSchema currentSchema, string propertyMetaPath) {
			if (string.IsNullOrEmpty(propertyMetaPath)) {
				return null;
			}
			string[] metaPathItems = propertyMetaPath.Split('.');
			Type result = null;
			var elementUId = Guid.Empty;
			var parameterUId = Guid.Empty;
			ProcessSchemaParameter parameter = null;
			var entityColumnUId = Guid.Empty;
			ProcessSchemaParameterCollection parameterCollection = currentSchema.Parameters;
			// Each item is parsed with RegexPropertyNameParser. Only Element, Parameter and
			// EntityColumn items are recorded, and a later item of the same kind overwrites an
			// earlier one.
			for (int i = 0; i < metaPathItems.Length; i++) {
				string item = metaPathItems[i];
				Match matchItems = RegexPropertyNameParser.Match(item);
				if (matchItems.Success) {
					string propertyName = matchItems.Groups["PropertyName"].Value;
					string indexPart = matchItems.Groups["Item"].Value;
					if (string.Equals(propertyName, "Element")) {
						// A failed TryParse sets the Guid to empty, which counts as if no item of
						// that kind was given.
						Guid.TryParse(indexPart, out elementUId);
						continue;
					}
					if (string.Equals(propertyName, "Parameter")) {
						Guid.TryParse(indexPart, out parameterUId);
						continue;
					}
					if (string.Equals(propertyName, "EntityColumn")) {
						Guid.TryParse(indexPart, out entityColumnUId);
						continue;
					}
				}
			}
			// If the element is an activity, its own parameters are searched. Otherwise the schema
			// parameters are used.
			if (!GuidUtilities.IsEmpty(elementUId)) {
				var element = currentSchema.GetBaseElementByUId(elementUId) as ProcessSchemaActivity;
				if (element != null) {
					parameterCollection = element.Parameters;
				}
			}
			if (!GuidUtilities.IsEmpty(parameterUId)) {
				parameter = parameterCollection.GetByUId(parameterUId);
				result = parameter.DataValueType.ValueType;
			}
			// The column type replaces the parameter type only for an entity lookup parameter that
			// has a reference schema and a column that can be found.
			if (!GuidUtilities.IsEmpty(entityColumnUId) && parameter != null &&
					parameter.DataValueType is EntityDataValueType && (parameter.ReferenceSchema != null)) {
				EntitySchemaColumn entityColumn = parameter.ReferenceSchema.Columns.GetByUId(entityColumnUId);
				if (entityColumn != null) {
					result = entityColumn.ValueType;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the C# expression for a parameter's mapped source value. The expression is
		/// wrapped in ToString() for text parameters and in new LocalizableString(...) for
		/// localizable string parameters, and an empty path is returned as is.
		/// </summary>
		private string GenerateParameterValue(ProcessSchema processSchema, ProcessSchemaParameter parameter) {
			string propertyPath = GetPropertyPathByMetaPath(parameter,
				GetMetaPath(processSchema, parameter.SourceValue.Value), false, true);
			if (!string.IsNullOrEmpty(propertyPath)) {
				if (parameter.DataValueType is TextDataValueType) {
					propertyPath = $"({propertyPath}).ToString()";
				} else {
					if (parameter.DataValueType is LocalizableStringDataValueType) {
						propertyPath = $"new LocalizableString(({propertyPath}).ToString())";
					}
				}
			}
			return propertyPath;
		}

		/// <summary>
		/// Appends initializer lines for an element's parameters whose source value was changed in
		/// this schema. A mapped value becomes a lambda field "_name = () =&gt;
		/// process.&lt;path&gt;". For a constant entity column mapping collection, each mapped
		/// column becomes a lambda in the field that WriteProcessParameterFields declares under the
		/// same name.
		/// </summary>
		private void GenerateProcessActivityParameterInitializer(ProcessSchema processSchema,
				IParametrizedProcessSchemaElement parametrizedProcessSchemaElement, Collection<string> advancedProperties) {
			for (int i = 0; i < parametrizedProcessSchemaElement.Parameters.Count; i++) {
				ProcessSchemaParameter parameter = parametrizedProcessSchemaElement.Parameters[i];
				if (processSchema.UId != parameter.SourceValue.ModifiedInSchemaUId) {
					continue;
				}
				if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.Mapping) {
					string propertyName = GetPropertyPathByMetaPath(parameter,
						GetMetaPath(processSchema, parameter.SourceValue.Value), false, true);
					advancedProperties.Add(
						string.Format("_{0} = () => process.{1}",
							StringUtilities.ToLowerCamelCase(parameter.Name), propertyName)
					);
				} else if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.ConstValue
							&& parameter.DataValueType is EntityColumnMappingCollectionDataValueType) {
					EntityColumnMappingCollection mappings = EntityColumnMappingCollection.DeserializeValue(parameter.SourceValue);
					if (mappings != null) {
						foreach (EntityColumnMappingItem item in mappings) {
							ProcessSchemaParameterValue columnValue = item.Value;
							EntitySchemaColumn column = item.GetSchemaColumnByMetaPath(UserConnection, parameter.ProcessSchema);
							if (columnValue.Source == ProcessSchemaParameterValueSource.Mapping) {
								string propertyName = GetPropertyPathByMetaPath(parameter,
									GetMetaPath(processSchema, columnValue.MetaPath), false, true);
								advancedProperties.Add(
									string.Format("{0} = () => process.{1}", GenerateEntityColumnMappingFieldName(parameter.Name, column.Name), propertyName)
								);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the user task property. Its type is the task schema name, or ProcessUserTask when
		/// there is no schema, and WriteFlowNodePropertyType may give the name to use.
		/// </summary>
		private void WriteProcessUserTaskProperties(GeneratorContext context,
				Collection<PropertyCollectionItem> publicProperties, ProcessSchemaUserTask task) {
			string propertyName = task.Name;
			string field = "_" + StringUtilities.ToLowerCamelCase(propertyName);
			string propertyTypeName = "ProcessUserTask";
			if (task.Schema != null) {
				propertyTypeName = task.Schema.Name;
			}
			var propertyAdvancedMembers = new Collection<MethodCollectionItem>();
			IEnumerator<ProcessSchemaDefaultFlow> defaultFlowEnumerator = task.GetOutgoingsDefaultFlows().GetEnumerator();
			// Allowed results are collected only when the task has no default outgoing flow. They
			// are the distinct Guids that its outgoing conditional flows select for this task.
			if (!defaultFlowEnumerator.MoveNext()) {
				var selectedResults = new Collection<Guid>();
				foreach (ProcessSchemaConditionalFlow conditionalFlow in task.GetOutgoingsConditionalFlows()) {
					if (conditionalFlow.ProcessActivitiesSelectedResults.ContainsKey(task.UId)) {
						foreach (Guid selectedResult in conditionalFlow.ProcessActivitiesSelectedResults[task.UId]) {
							if (!selectedResults.Contains(selectedResult)) {
								selectedResults.Add(selectedResult);
							}
						}
					}
				}
				if (selectedResults.Count > 0) {
					var methodBody = new Collection<string> {
						"return \"" + Common.ServiceStackTextHelper.Serialize(selectedResults).Replace("\"", "\\\"") + "\";"
					};
					propertyAdvancedMembers.Add(new MethodCollectionItem("GetResultAllowedValues", true, "string", string.Empty,
						false, string.Empty, methodBody));
				}
			}
			var internalInit = new Collection<string>();
			GenerateProcessActivityParameterInitializer(task.ProcessSchema, task, internalInit);
			var getAction = GenerateProcessActivityConstructorBody(task, field, internalInit);
			propertyTypeName = WriteFlowNodePropertyType(context, task, getAction, propertyTypeName, propertyAdvancedMembers);
			// The generated getter creates the object once, passing UserConnection and this
			// process, and connects ExecutedEventHandler to OnExecuted.
			var get = new Collection<string> { "return " + field + " ?? (" + field + " = " +
				"new " + propertyTypeName + "(UserConnection, this) { ExecutedEventHandler = OnExecuted });" };
			publicProperties.Add(new PropertyCollectionItem(propertyName, propertyTypeName, get,
				new FieldToken(field, propertyTypeName, GeneratorTokenVisibility.Private)));
		}

		/// <summary>
		/// Adds a ProcessToken property whose object initializer is built with UserConnection as
		/// the constructor argument.
		/// </summary>
		private void WriteProcessToken(Collection<PropertyCollectionItem> publicProperties, ProcessSchemaToken token) {
			string propertyName = token.Name;
			string field = "_" + StringUtilities.ToLowerCamelCase(propertyName);
			var getAction = GenerateFlowElementObjectInitializer(token, field, "ProcessToken", null, null, null,
				"UserConnection");
			publicProperties.Add(new PropertyCollectionItem(propertyName, "ProcessToken",
				getAction, new FieldToken(field, "ProcessToken")));
		}

		/// <summary>
		/// Adds the sub-process property. With no schema, the getter body stays empty and the type
		/// stays ProcessFlowElement.
		/// </summary>
		private void WriteProcessSubProcessProperties(GeneratorContext context,
				Collection<PropertyCollectionItem> publicProperties, ProcessSchemaSubProcess subProcess) {
			var get = new Collection<string>();
			var getAction = new Collection<string>();
			string propertyName = subProcess.Name;
			string field = "_" + StringUtilities.ToLowerCamelCase(propertyName);
			string subprocessType = "ProcessFlowElement";
			if (subProcess.Schema != null) {
				getAction.Add("UId = Guid.NewGuid();");
				getAction.Add("Owner = process;");
				// subprocessType still holds "ProcessFlowElement" at this point, because it is
				// reassigned to the schema name only further down.
				getAction.Add($"Type = \"{subprocessType}\";");
				getAction.Add($"Name = \"{subProcess.Name}\";");
				getAction.Add($"SerializeToDB = {(subProcess.SerializeToDB ? "true" : "false")};");
				getAction.Add($"IsLogging = {(subProcess.IsLogging ? "true" : "false")};");
				getAction.Add(
					$"SchemaElementUId = {GeneratorUtilities.GenerateValue(subProcess.UId)};");
				getAction.Add("CreatedInSchemaUId = process.InternalSchemaUId;");
				foreach (ProcessSchemaParameter parameter in subProcess.Parameters) {
					// Only parameters whose source value was changed in the owning schema get a
					// mapping lambda. Unlike the user task lines, these end with a semicolon.
					if (parameter.SourceValue.ModifiedInSchemaUId != subProcess.ProcessSchema.UId) {
						continue;
					}
					if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.Mapping) {
						string propertyPath = GetPropertyPathByMetaPath(parameter,
							GetMetaPath(subProcess.ProcessSchema, parameter.SourceValue.Value), false, true);
						getAction.Add($"_{StringUtilities.ToLowerCamelCase(parameter.Name)} = () => process.{propertyPath};");
					}
				}
				subprocessType = subProcess.Schema.Name;
				subprocessType = WriteFlowNodePropertyType(context, subProcess, getAction, subprocessType, null);
				get.Add($"return {field} ?? (({field}) = new {subprocessType}(UserConnection, this) " +
						"{ ExecutedEventHandler = OnExecuted });");
			}
			publicProperties.Add(new PropertyCollectionItem(propertyName, subprocessType, get,
				new FieldToken(field, subprocessType)));
		}

		/// <summary>
		/// Adds a ProcessConditionalFlow property whose initializer sets MatchBranchingDecisions,
		/// and also sets the selected results when the flow has any.
		/// </summary>
		private void WriteProcessConditionalFlowProperties(GeneratorContext context,
				Collection<PropertyCollectionItem> publicProperties, ProcessSchemaConditionalFlow conditionalFlow) {
			string field = "_" + StringUtilities.ToLowerCamelCase(conditionalFlow.Name);
			string propertyType = typeof(ProcessConditionalFlow).Name;
			var internalInit = new Collection<string> { CreateBranchingDecisionPropertyInitializer(
				conditionalFlow.MatchBranchingDecisions, "MatchBranchingDecisions", context.LevelTabs)	};
			string selectedResultsInit = CreateSelectedResultsPropertyInitializer(conditionalFlow, context.LevelTabs);
			if (!string.IsNullOrEmpty(selectedResultsInit)) {
				internalInit.Add(selectedResultsInit);
			}
			var get = GenerateFlowElementObjectInitializer(conditionalFlow, field, propertyType, internalInit);
			publicProperties.Add(new PropertyCollectionItem(conditionalFlow.Name, propertyType, get,
				new FieldToken(field, propertyType)));
		}

		/// <summary>
		/// Declares one Func field per mapped column for constant entity column mapping
		/// collections. The field's generic argument is the type alias of the column value type.
		/// Parameters of other types, or with another source, add nothing.
		/// </summary>
		private void WriteProcessParameterFields(Collection<FieldCollectionItem> internalFields, ProcessSchemaParameter parameter) {
			if (!(parameter.DataValueType is EntityColumnMappingCollectionDataValueType)) {
				return;
			}
			if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.ConstValue) {
				EntityColumnMappingCollection mappings = EntityColumnMappingCollection.DeserializeValue(parameter.SourceValue);
				if (mappings == null) {
					return;
				}
				foreach (EntityColumnMappingItem item in mappings) {
					EntitySchemaColumn column = item.GetSchemaColumnByMetaPath(UserConnection, parameter.ProcessSchema);
					string fieldName = GenerateEntityColumnMappingFieldName(parameter.Name, column.Name);
					string valueCsCode = GeneratorUtilities.GenerateTypeAlias(column.ValueType);
					internalFields.Add(new FieldCollectionItem(fieldName, "Func<" + valueCsCode + ">"));
				}
			}
		}

		/// <summary>
		/// Shared naming rule for mapping fields, so declarations and initializers match. For
		/// example, "values" and "Name" give "_values_Name".
		/// </summary>
		private string GenerateEntityColumnMappingFieldName(string parameterName, string columnName) {
			return $"_{StringUtilities.ToLowerCamelCase(parameterName)}_{columnName}";
		}

		/// <summary>
		/// A parameter counts as inherited if it is marked so, or if it belongs to a container
		/// other than its schema and that container is an intermediate catch signal event.
		/// </summary>
		private bool IsProcessSchemaParameterInherited(ProcessSchemaParameter parameter) {
			if (parameter.IsInherited) {
				return true;
			}
			return GuidUtilities.IsNotEmpty(parameter.ContainerUId) && parameter.ContainerUId != parameter.ProcessSchema.UId
				&& parameter.ProcessSchema.GetBaseElementByUId(parameter.ContainerUId)
				as ProcessSchemaIntermediateCatchSignalEvent != null;
		}

		/// <summary>
		/// Inherited parameters get no property here. Others get a virtual property whose getter
		/// calls the generated execution context item method.
		/// </summary>
		private void WriteProcessExecutionContextItemProperty(Collection<PropertyCollectionItem> publicProperties,
				ProcessSchemaParameter parameter) {
			string propertyName = parameter.Name;
			if (IsProcessSchemaParameterInherited(parameter)) {
				return;
			}
			string propertyTypeName = GeneratorUtilities.GenerateTypeAlias(parameter.DataValueType.ValueType);
			publicProperties.Add(new PropertyCollectionItem(propertyName, "virtual " + propertyTypeName, false,
				new Collection<string> {"return " + GetExecutionContextItemMethodName(parameter) + "();"}));
		}

		/// <summary>
		/// Same field naming rule as the flow element fields: an underscore followed by the
		/// lower-camel-cased name.
		/// </summary>
		private string GetParameterFieldName(string parameterName) {
			return "_" + StringUtilities.ToLowerCamelCase(parameterName);
		}

		/// <summary>
		/// Returns the schema parameter with this UId if there is one, otherwise the matching
		/// execution context, and null if neither exists.
		/// </summary>
		private ProcessSchemaParameter FindParameter(Guid parameterUId, ProcessSchema processSchema) {
			return processSchema.Parameters.FindByUId(parameterUId) 
				?? processSchema.ExecutionContexts.FindByUId(parameterUId);
		}

		#endregion

	}
}
