namespace Norlelia.Core
{
	#region Imports

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.DcmProcess;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	#endregion

	/// <summary>
	/// Utilities for code generation.
	/// </summary>
	public static class GeneratorUtilities
	{
		#region Fields: Private

		private static readonly Regex _regexGuid = new Regex(@"\{{0,1}[0-9a-fA-F]{8}-?" +
			@"(?:[0-9a-fA-F]{4}-?){3}[0-9a-fA-F]{12}\}{0,1}");
		private static readonly Regex _regexSamplingColumnValueMacros =
				new Regex(@"\[#SamplingColumnValue\.(.+?)#]");

		private static readonly Regex _typeAliasUnnecessaryChars = new Regex(@"\d");

		private static readonly Regex _regexParameterMacros = new Regex(@"\[#(.+?)#]");

		private static readonly Regex _regexConstString = new Regex("(@*\".*?[^\\\\]\")");

		private static readonly Regex _regexDivider = new Regex(@"(/\s*?(?<exp>\(.+?\))" +
			@")|(/\s*?(?<const>\d+(\.\d+){0,1}]*))");

		private static readonly Regex _regexLookupValueMacros = new Regex(@"\[#Lookup\.(.+?)\.(.+?)#]");

		private static readonly Regex _regexSysVariableMacros = new Regex(@"\[#SysVariable\.(.+?)#]");

		private static readonly Regex _regexSysSettingsMacros =
			new Regex(@"\[#SysSettings\.([\w-]+)(?:<(\w+)>)?#]");

		private static readonly Regex _regexDateTimeValueMacros = new Regex(@"\[#DateTimeValue\.(.+?)#]");

		private static readonly Regex _regexDateValueMacros = new Regex(@"\[#DateValue\.(\S+?)#]");

		private static readonly Regex _regexBooleanMacros = new Regex(@"\[#BooleanValue\.(\S+?)#]");

		private static readonly Regex _regexTimeValueMacros = new Regex(@"\[#TimeValue\.(\S+?(?:\s*?(?:AM|PM))?)#]");

		private static readonly Regex _regexTimeValueMacrosOnly = new Regex(@"^\s*?" +
			@"\[#TimeValue\.(\S+?(?:\s*?(?:AM|PM))?)#]\s*?$");

		private static readonly Regex _regexCurrentTimeSysVariableMacros =
			new Regex(@"\[#SysVariable\.CurrentTime#]");

		private const string TimeValueMacros = @"\[#TimeValue\.(\S+?(?:\s*?(?:AM|PM))?)#]";

		private const string FormatDateRus = "dd.MM.yyyy";
		private const string FormatDateEnu = "M/d/yyyy";
		private const string FormatTime = "H:mm";
		private const string FormatTimeAmPm = "h:mm tt";
		private const string FormatDateTimeRus = "dd.MM.yyyy H:mm";
		private const string FormatDateTimeEnu = "M/d/yyyy H:mm";
		private const string FormatDateTimeEnuAmPm = "M/d/yyyy h:mm tt";

		private static readonly Regex _regexPropertyNameParser = new Regex(@"\[(?<PropertyName>[\w]+):" +
			@"(?<Item>[^\:]+)?]$");

		private static readonly Regex _regexEntityColumnValueMacros =
			new Regex(@"\[#ColumnValue\.(?<EntitySchemaUId>" + _regexGuid + @")\.(?<EntitySchemaColumnMetaPath>.+?)#]");

		#endregion

		#region Delegates: Public

		/// <summary>
		/// Delegate for code generation of non-primitive value type.
		/// </summary>
		/// <remarks>
		/// For non-primitive value types only that have method for code
		/// generation. For example it is not neccessary to implement it for
		/// classes that have ToCodeString method.
		/// </remarks>
		public delegate string OnGenerateExtendedTypeValue(object value);

		#endregion

		#region Methods: Private

		private static bool TryGetSuccessfulMatchedGroup(Match match, IEnumerable<string> groupNames,
				out Group group) {
			foreach (var groupName in groupNames) {
				group = match.Groups[groupName];
				if (group.Success) {
					return true;
				}
			}
			group = null;
			return false;
		}

		/// <summary>
		/// Wraps every divisor after a slash in a decimal cast so generated division never
		/// truncates as integer math, then suffixes every decimal literal with "m". Example:
		/// "a/3600" becomes "a/((decimal)3600)", and "x*1.5" becomes "x*1.5m".
		/// </summary>
		private static string ConvertToDecimalsInCode(string code) {
			var sb = new StringBuilder(code);
			var sbShift = 0;
			var groupNames = new[] { "const", "exp" };
			foreach (Match match in _regexDivider.Matches(code)) {
				Group group;
				// The "const" group is tried before "exp", so a match is handled by whichever of
				// the two alternatives actually captured.
				if (TryGetSuccessfulMatchedGroup(match, groupNames, out group)) {
					var value = group.Value;
					// Each insertion lengthens the builder, so match indexes taken from the
					// original string must be shifted by the total growth so far. Example:
					// replacing "3600" (4 chars) with "((decimal)3600)" (15 chars) adds 11 to
					// every later position.
					var position = sbShift + group.Index;
					sb.Remove(position, value.Length);
					var constConvert = "((decimal)" + value + ")";
					sb.Insert(position, constConvert);
					sbShift += constConvert.Length - value.Length;
				}
			}
			// This runs after the casts, so a decimal divisor like "2.5" ends up as
			// "((decimal)2.5m)".
			return Regex.Replace(sb.ToString(), @"(\d\.\d+)", "$1m");
		}

		private static string GetSysSettingsValueTypeName(UserConnection userConnection, string sysSettingsCode) {
			string sysSettingValueTypeName;
			var select = new Select(userConnection).Distinct().Column("ValueTypeName").From("SysSettings")
				.Where("Code").IsEqual(new QueryParameter("Code", sysSettingsCode));
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				sysSettingValueTypeName = select.ExecuteScalar<string>(dbExecutor);
			}
			// A missing or empty value type means no setting with this code exists, and conversion
			// stops with ItemNotFoundException.
			if (string.IsNullOrEmpty(sysSettingValueTypeName)) {
				string message = string.Format(
					(string)new LocalizableString("Norlelia.Core",
					"SysSettings.Exception.Settings.ByCodeNotFound"), sysSettingsCode);
				throw new ItemNotFoundException(message);
			}
			return userConnection.DataValueTypeManager.GetInstanceByName(sysSettingValueTypeName).ValueType.Name;
		}

		private static string GetCodeConvertionTemplateSysSettings(string valueTypeName,
			string sysSettingsCode) {
			return $"(({valueTypeName})SysSettings.GetValue(UserConnection, \"{sysSettingsCode}\"))";
		}

		private static string ConvertToCodeDateTime(DateTime valueDateTime, string format = FormatDateTimeRus) {
			// The date is formatted with the current culture and the parse is emitted with the
			// invariant culture. This matches only when the culture's date separators agree with
			// the invariant ones.
			string dateTimeString = valueDateTime.ToString(format);
			return $"DateTime.ParseExact(\"{dateTimeString}\", \"{format}\", CultureInfo.InvariantCulture)";
		}

		/// <summary>
		/// A purely numeric value is treated as ticks and emitted as a DateTime constructor.
		/// Example: "636020433643867792" becomes "new DateTime(636020433643867792)".
		/// </summary>
		private static string ConvertToCodeDateTime(string value) {
			long valueInTicks;
			if (long.TryParse(value, out valueInTicks)) {
				return $"new DateTime({value})";
			}
			// A space in the value selects the date-time formats, and its absence selects the
			// date-only formats.
			string[] formatArray = value.Contains(' ') ? new [] { FormatDateTimeRus, FormatDateTimeEnu, FormatDateTimeEnuAmPm }
					: new [] { FormatDateRus, FormatDateEnu };
			DateTime valueDateTime;
			try {
				valueDateTime = DateTime.ParseExact(value, formatArray, CultureInfo.InvariantCulture,
					DateTimeStyles.None);
			} catch {
				return $"Convert.ToDateTime(\"{value}\")";
			}
			// A successful parse is always re-emitted in the first format of the array (the
			// dd.MM.yyyy variant) with the invariant culture. The generated ParseExact therefore
			// does not depend on the input's original layout.
			return ConvertToCodeDateTime(valueDateTime, formatArray[0]);
		}

		private static void ConvertToCodeCurrentTimeSysVariableMacrosOnly(StringBuilder sb) {
			foreach (Match match in _regexCurrentTimeSysVariableMacros.Matches(sb.ToString())) {
				// A successful match of this pattern has only group 0, so Count is always 1 here
				// and the check never skips.
				if (match.Groups.Count == 2) {
					continue;
				}
				var convertString = $@"new DateTime((long)0).AddTicks(DateTime.Now.Date.Ticks + ((" +
						$@"{typeof(TimeSpan).Name})" +
						"UserConnection.SystemValueManager.GetValue(UserConnection, \"" +
						$"CurrentTime" +
						"\")).Ticks)";
				sb.Replace(match.Value, convertString);
			}
		}

		#endregion

		#region Methods: Internal

		internal static string GetRecordIdSchemaParameterMapPath(IParametrizedProcessSchemaElement parametrizedElement) {
			ProcessSchemaParameter parameter = parametrizedElement.ForceGetParameters().GetByName("RecordId");
			return FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameter.UId, parametrizedElement.UId);
		}

		/// <summary>
		/// Converts property value macros to C# code.
		/// </summary>
		/// <param name="code">Formula code to convert.</param>
		/// <param name="action">Action for handling code for Property Value Macros.</param>
		/// <example>
		/// Sample of code conversion:<br />
		/// Formula: "[PropertyValue:ReasonForSubmitting]"<br />
		/// Result of Action invocation for this formula:<br />
		/// Code: "((T)ValueProvider.GetProcessPropertyValue("ReasonForSubmitting"))" for DataValueType.Code<br />
		/// Code: "T(ValueProvider.GetProcessPropertyValue("ReasonForSubmitting"))" for DataValueType.Value<br />
		/// Macros: "PropertyValue:ReasonForSubmitting"<br />
		/// </example>
		internal static void ConvertToCodePropertyValueMacros(StringBuilder code, Action<StringBuilder, string, string> action) {
			foreach (Match parameterMatch in GetRegexParameterMacros().Matches(code.ToString())) {
				if (parameterMatch.Groups.Count != 2) {
					continue;
				}
				var parameterMacrosValue = parameterMatch.Groups[1].Value;
				
				// The parser is anchored at the end with "$", so a macro body is accepted only
				// when it is exactly "[Name:Item]" up to its end. The handler runs only for the
				// PropertyValue kind.
				foreach (Match propertyNameMatch in GetRegexPropertyNameParser().Matches(parameterMacrosValue)) {
					if ((propertyNameMatch.Groups.Count != 3) ||
						(propertyNameMatch.Groups["PropertyName"].Value != "PropertyValue")) {
						continue;
					}
					var parameterName = propertyNameMatch.Groups["Item"].Value;

					action(code, parameterName, parameterMatch.Value);
				}
			}
		}

		/// <summary>
		/// Finds <see cref="EntitySchema"/> by <paramref name="schemaUId"/> or <paramref name="schemaName"/> from metadata
		/// using <paramref name="userConnection"/> and <paramref name="packageUId"/>.
		/// </summary>
		/// <param name="packageUId">Package unique identifier.</param>
		/// <param name="schemaUId">Schema unique identifier.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="userConnection">User connection.</param>
		/// <returns>The <see cref="EntitySchema"/> instance.</returns>
		internal static EntitySchema FindEntitySchemaByUIdOrName(Guid packageUId, Guid schemaUId, string schemaName,
				UserConnection userConnection) {
			EntitySchemaManager entSchemaManager = userConnection.EntitySchemaManager;
			// An empty UId falls back to lookup by name, and an unknown name returns null rather
			// than throwing.
			if (GuidUtilities.IsEmpty(schemaUId)) {
				var schemaItem = entSchemaManager.FindItemByName(schemaName);
				if (schemaItem == null) {
					return null;
				}
				schemaUId = schemaItem.UId;
			}
			return entSchemaManager.FindInstanceFromMetaDataByPackageUId(schemaUId, packageUId, userConnection);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the regular expression object for parameter value macro.
		/// </summary>
		/// <returns>The regular expression object for parameter value macro.</returns>
		/// <seealso cref="Norlelia.Core.Process.ProcessSchemaParameterValue"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Parameter: "Status"<br/>
		/// Value: "[#PropertyValue:Status#]"<br/>
		/// Value: "[#ActivityParameterValue:CreatedByActivity:InputParameter:Status#]"<br/>
		/// </example>
		public static Regex GetRegexPropertyNameParser() {
			return _regexPropertyNameParser;
		}

		/// <summary>
		/// Returns the regular expression object for parameter value macro.
		/// </summary>
		/// <returns>The regular expression object for parameter value macro.</returns>
		/// <seealso cref="Norlelia.Core.Process.ProcessSchemaParameterValue"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Parameter: "Status"<br/>
		/// Value: "[#PropertyValue:Status#]"<br/>
		/// Value: "[#ActivityParameterValue:CreatedByActivity:InputParameter:Status#]"<br/>
		/// </example>
		public static Regex GetRegexParameterMacros() {
			return _regexParameterMacros;
		}

		/// <summary>
		/// Gets object of type Regex to process constant row macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process constant row macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeConstString"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "Var1 = "work"/3600, Var2 = 58"<br/>
		/// Value: "Value = "[#PropertyValue:MyParameter#]"" <br/>
		/// </example>
		public static Regex GetRegexConstString() {
			return _regexConstString;
		}

		/// <summary>
		/// Returns object of type Regex to process Lookup value macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process Lookup value macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeLookupValueMacros"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "[#Lookup.f9937291-6ced-4f0b-a879-c8801d684e49.6d6fb316-9ea5-4859-be2a-b772476fb9d6#]"<br/>
		/// </example>
		public static Regex GetRegexLookupValueMacros() {
			return _regexLookupValueMacros;
		}

		/// <summary>
		/// Gets object of type Regex to process SysVariable value macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process SysVariable value macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeSysVariableMacros"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "[#SysVariable.CurrentUserId#]"<br/>
		/// </example>
		public static Regex GetRegexSysVariableMacros() {
			return _regexSysVariableMacros;
		}

		/// <summary>
		/// Gets object of type Regex to process SysSettings value macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process SysSettings value macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeSysSettingsMacros"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "[#SysSettings.UseEntityChangeMonitoring#]"<br/>
		/// Value: "[#SysSettings.UseEntityChangeMonitoring<Boolean>#]"<br/>
		/// </example>
		public static Regex GetRegexSysSettingsMacros() {
			return _regexSysSettingsMacros;
		}

		/// <summary>
		/// Gets object of type Regex to process DateValue value macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process DateValue value macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeAllDateTimeValuesMacros"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "[#DateValue.Test1Param#]"<br/>
		/// Value: "[#DateValue.Test2Param#]"<br/>
		/// </example>
		public static Regex GetRegexDateValueMacros() {
			return _regexDateValueMacros;
		}

		/// <summary>
		/// Returns object of type Regex to process TimeValue value macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process TimeValue value macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeAllDateTimeValuesMacros"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "[#TimeValue.Test1Param#]"<br/>
		/// Value: "[#TimeValue.Test2Param#]"<br/>
		/// </example>
		public static Regex GetRegexTimeValueMacros() {
			return _regexTimeValueMacros;
		}

		/// <summary>
		/// Returns object of type Regex to process TimeValue value macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process TimeValue value macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeAllDateTimeValuesMacros"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "[#TimeValue.Test1Param#]"<br/>
		/// Value: "[#TimeValue.Test2Param#]"<br/>
		/// </example>
		public static Regex GetRegexTimeValueMacrosOnly() {
			return _regexTimeValueMacrosOnly;
		}

		/// <summary>
		/// Returns object of type Regex to process DateTimeValue value macroses into code.
		/// </summary>
		/// <returns>Returns object of type Regex to process DateTimeValue value macroses into code.</returns>
		/// <seealso cref="GeneratorUtilities.ConvertToCodeAllDateTimeValuesMacros"/>
		/// <example>
		/// Sample formulas with macroses:<br/>
		/// Value: "[#DateTimeValue.Test1Param#]"<br/>
		/// Value: "[#DateTimeValue.Test2Param#]"<br/>
		/// </example>
		public static Regex GetRegexDateTimeValueMacros() {
			return _regexDateTimeValueMacros;
		}

		/// <summary>
		/// Returns recordId schema parameter map path.
		/// </summary>
		/// <param name="dcmSchema">
		/// The <see cref="DcmSchema"/> to extract RecordId parameter map path from.
		/// </param>
		/// <returns>Returns recordId schema parameter map path.</returns>
		public static string GetStartSignalRecordIdMapPath(DcmSchema dcmSchema) {
			return GetRecordIdSchemaParameterMapPath(dcmSchema.StartSignal);
		}

		/// <summary>
		/// Returns the passed code block. If the passed value is <c>null</c>, <c>EMPTY</c> is returned.
		/// </summary>
		/// <param name="value">Code block.</param>
		/// <returns>The passed code block. If the passed value is <c>null</c>, <c>EMPTY</c> is returned.</returns>
		public static string ToCodeValue(string value) {
			// A verbatim literal needs only doubled quotes. Example: He said "hi" becomes @"He
			// said ""hi""".
			return value == null ? string.Empty : "@\"" + value.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Generates string value for code.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="generateExtendedTypeValue">Delegate for handle non primitive value type and
		///		return string for code.</param>
		/// <returns>Returns string value for code.</returns>
		public static string GenerateValue(object value, OnGenerateExtendedTypeValue generateExtendedTypeValue) {
			return GenerateValue(value, generateExtendedTypeValue, 0);
		}


		/// <summary>
		/// Generates value by serialized type.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="generateExtendedTypeValue">Delegate for handle non primitive value type and
		///		return string for code.</param>
		/// <param name="valueType">Value serialized type.</param>
		/// <returns>Returns string for C# code.</returns>
		public static string GenerateValue(object value, OnGenerateExtendedTypeValue generateExtendedTypeValue, Type valueType, int tabCount) {
			// Null is checked before the delegate, so a custom generator never receives null.
			if (value == null) {
				return "null";
			}
			// A non-null result from the delegate takes precedence over all built-in type
			// handling.
			if (generateExtendedTypeValue != null) {
				string declareValue = generateExtendedTypeValue(value);
				if (declareValue != null) {
					return declareValue;
				}
			}
			if (valueType == typeof(Boolean)) {
				// Accepts both a bool and its string form. A string that is not "True" or "False"
				// makes Boolean.Parse throw.
				var booleanValue = value is string ? Boolean.Parse(value.ToString()) : (Boolean)value;
				return booleanValue.Equals(true) ? "true" : "false";
			}
			if (valueType == typeof(double)) {
				// The suffix is appended to the current-culture ToString. Where the decimal
				// separator is a comma, the output is not a valid C# literal.
				return value + "d";
			}
			if (valueType == typeof(decimal)) {
				return value + "m";
			}
			if (valueType == typeof(float)) {
				return value + "f";
			}
			// LocalizableString deliberately yields null rather than code, so callers must handle
			// a null result.
			if (valueType == typeof(LocalizableString)) {
				return null;
			}
			if (valueType == typeof(string)) {
				return "@\"" + value.ToString().Replace("\"", "\"\"") + "\"";
			}
			if (valueType.IsEnum) {
				return valueType.Name + "." + value;
			}
			if (valueType == typeof(Guid)) {
				string guid = value.ToString();
				return (guid.Equals(Guid.Empty.ToString())) ? @"Guid.Empty" : "new Guid(\"" + guid + "\")";
			}
			if (valueType == typeof(Color)) {
				return String.Format("System.Drawing.Color.FromArgb({0})",
					((Color)value).ToArgb());
			}
			// Matches the runtime System.Type object that describes a type, rather than the Type
			// class itself. Example: typeof(int) passed as a value generates
			// "typeof(System.Int32)".
			if (string.CompareOrdinal(valueType.Name, "RuntimeType") == 0) {
				return "typeof(" + value.ToString() + ")";
			}
			if (valueType == typeof(DateTime) ) {
				return ConvertToCodeDateTime((DateTime)value);
			}
			if (valueType == typeof(EntitySchemaColumnReferenceSchemaCollection)) {
				var collection = value as EntitySchemaColumnReferenceSchemaCollection;
				if (collection == null) {
					return value.ToString();
				}
				var builder = new StringBuilder();
				builder.Append(@"new EntitySchemaColumnReferenceSchemaCollection(new [] {");
				bool first = true;
				foreach (EntitySchemaColumnReferenceSchema referenceSchemaColumn in collection) {
					if (!first) {
						builder.Append(@",");
					}
					builder.Append("\n");
					for (int i = 0; i < tabCount + 1; i++) {
						builder.Append("\t");
					}
					builder.Append(@"new Guid(""");
					builder.Append(referenceSchemaColumn.ReferenceSchemaUId);
					builder.Append(@""")");
					first = false;
				}
				builder.Append("\n");
				for (int i = 0; i < tabCount; i++) {
					builder.Append("\t");
				}
				builder.Append("})");
				return builder.ToString();
			}
			if (valueType == typeof(EntitySchemaColumnDef)) {
				var definition = value as EntitySchemaColumnDef;
				if (definition == null) {
					// Unlike the other branches, this result ends with a semicolon.
					return "new EntitySchemaColumnDef();";
				}
				var builder = new StringBuilder(@"new EntitySchemaColumnDef() {");
				builder.AppendFormat("\n\t\t\t\tSource = EntitySchemaColumnDefSource.{0},",
								definition.Source.ToString());
				builder.Append("\n\t\t\t\tValueSource = ");
				if (!definition.IsSystemValue) {
					builder.AppendFormat(@"@""{0}""", definition.ValueSource);
				} else {
					builder.AppendFormat(@"SystemValueManager.GetInstanceByName(@""{0}"")", definition.SystemValue.Name);
				}
				builder.Append("\n\t\t\t}");
				return builder.ToString();
			}
			if (valueType == typeof(ProcessSchemaParameterValue)) {
				var processSchemaParameterValue = value as ProcessSchemaParameterValue;
				var builder = new StringBuilder();
				var tabs = tabCount;
				builder.Append("new ProcessSchemaParameterValue() {");
				tabs++;
				builder.Append("\n");
				for (int i = 0; i < tabs; i++) {
					builder.Append("\t");
				}
				builder.AppendFormat("Source = ProcessSchemaParameterValueSource.{0},",
								processSchemaParameterValue.Source.ToString());
				builder.Append("\n");
				var dataValueType = processSchemaParameterValue.DataValueType;
				// For these data value types no "Value =" line is emitted, only the source, meta
				// path and modifying schema.
				if (!(dataValueType is TextDataValueType)
						&& !(dataValueType is LocalizableStringDataValueType)
						&& !(dataValueType is EntityColumnMappingCollectionDataValueType)
						&& !(dataValueType is LocalizableParameterValuesListDataValueType)) {
					for (int i = 0; i < tabs; i++) {
						builder.Append("\t");
					}
					builder.AppendFormat("Value = {0},", GenerateValue(processSchemaParameterValue.Value));
					builder.Append("\n");
				}
				for (int i = 0; i < tabs; i++) {
					builder.Append("\t");
				}
				builder.AppendFormat("MetaPath = {0},", GenerateValue(processSchemaParameterValue.MetaPath));
				if (!processSchemaParameterValue.ModifiedInSchemaUId.Equals(Guid.Empty)) {
					builder.Append("\n");
					for (int i = 0; i < tabs; i++) {
						builder.Append("\t");
					}
					builder.AppendFormat("ModifiedInSchemaUId = {0},", GenerateValue(processSchemaParameterValue.ModifiedInSchemaUId));
				}
				tabs--;
				builder.Append("\n");
				for (int i = 0; i < tabs; i++) {
					builder.Append("\t");
				}
				builder.Append("}");
				return builder.ToString();
			}
			return value.ToString();
		}

		/// <summary>
		/// Generates string value for code.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="generateExtendedTypeValue">Delegate for handle non primitive value type and
		///		return string for code.</param>
		/// <returns>Returns string value for code.</returns>
		public static string GenerateValue(object value, OnGenerateExtendedTypeValue generateExtendedTypeValue, int tabCount) {
			if (value == null) {
				return "null";
			}
			Type valueType = value.GetType();
			return GenerateValue(value, generateExtendedTypeValue, valueType, tabCount);
		}

		/// <summary>
		/// Generates string value for code.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Returns string value for code.</returns>
		public static string GenerateValue(object value) {
			return GenerateValue(value, null);
		}

		/// <summary>
		/// Generates string value for code, rendered as a value of <paramref name="type"/> when it is given.
		/// Its callers name the arguments; the order keeps it apart from the overloads above.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="tabLevel">Tab count.</param>
		/// <param name="type">Value serialized type; null for the value's own type.</param>
		/// <returns>Returns string value for code.</returns>
		public static string GenerateValue(object value, int tabLevel = 0, Type type = null) {
			return type == null
				? GenerateValue(value, null, tabLevel)
				: GenerateValue(value, null, type, tabLevel);
		}

		/// <summary>
		/// Generates property string for code by value.
		/// </summary>
		/// <param name="metaItem">IMetaItem instance.</param>
		/// <param name="propertyInfo">Property for which the value is generated.</param>
		/// <param name="generateExtendedTypeValue">Delegate for handle non primitive value type and
		///		return string for code.</param>
		/// <param name="tabCount">Tab count.</param>
		/// <returns>Generated property for get value for code.</returns>
		public static string GeneratePropertyValue(object metaItem, PropertyInfo propertyInfo,
				OnGenerateExtendedTypeValue generateExtendedTypeValue, int tabCount) {
			object value = ReflectionUtilities.ForceGetValue(propertyInfo, metaItem);
			var attr = Attribute.GetCustomAttribute(propertyInfo, typeof(MetaTypePropertyAttribute)) as MetaTypePropertyAttribute;
			// A property that equals its attribute default, or has no MetaTypeProperty attribute,
			// yields empty text, and the caller then omits it.
			if (attr == null || object.Equals(value, attr.DefValue)) {
				return string.Empty;
			}
			return GenerateValue(value, generateExtendedTypeValue, tabCount);
		}

		/// <summary>
		/// Generates property string for code by value.
		/// </summary>
		/// <param name="metaItem">IMetaItem instance.</param>
		/// <param name="propertyInfo">Property for which the value is generated.</param>
		/// <param name="tabCount">Tab count.</param>
		/// <returns>Generated property for get value for code.</returns>
		public static string GeneratePropertyValue(object metaItem, PropertyInfo propertyInfo, int tabCount) {
			return GeneratePropertyValue(metaItem, propertyInfo, null, tabCount);
		}

		/// <summary>
		/// Generates property string for code by value.
		/// </summary>
		/// <param name="metaItem">IMetaItem instance.</param>
		/// <param name="propertyInfo">Property for which the value is generated.</param>
		/// <returns>Generated property for get value for code.</returns>
		public static string GeneratePropertyValue(object metaItem, PropertyInfo propertyInfo) {
			return GeneratePropertyValue(metaItem, propertyInfo, null, 0);
		}

		/// <summary>
		/// Generates list of meta item properties for code.
		/// </summary>
		/// <param name="metaItem">IMetaItem instance.</param>
		/// <param name="tabCount">Tab count.</param>
		/// <param name="delimiter">Property delimiter.</param>
		/// <param name="generateExtendedTypeValue">Delegate for handle non primitive value type and
		///		return string for code.</param>
		/// <param name="excludingPropertyNames">Excluding property names.</param>
		/// <returns>Generated list of meta item properties for code.</returns>
		public static string GenerateProperties(IMetaItem metaItem, int tabCount, string delimiter,
				OnGenerateExtendedTypeValue generateExtendedTypeValue, params string[] excludingPropertyNames) {
			var result = new StringBuilder();
			result = result.Append("UId = ");
			result = result.Append(GenerateValue(metaItem.UId));
			// Properties are ordered by name so the generated text stays stable between runs,
			// since reflection does not guarantee property order.
			foreach (PropertyInfo property in metaItem.GetType().GetProperties().OrderBy(p => p.Name)) {
				bool isExcludedProp = excludingPropertyNames.Any(name => name == property.Name);
				// Read-only properties are skipped because the output is an object initializer,
				// which requires setters.
				if (!isExcludedProp && property.CanWrite) {
					string value = GeneratePropertyValue(metaItem, property, generateExtendedTypeValue, tabCount);
					if (!string.IsNullOrEmpty(value)) {
						result = result.AppendLine(delimiter);
						result = result.Append(string.Empty.PadLeft(tabCount, '\t'));
						result = result.Append(property.Name);
						result = result.Append(" = ");
						result = result.Append(value);
					}
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Generates list of meta item properties for code.
		/// </summary>
		/// <param name="metaItem">IMetaItem instance.</param>
		/// <param name="tabCount">Tab count.</param>
		/// <param name="generateExtendedTypeValue">Delegate for handle non primitive value type and
		///		return string for code.</param>
		/// <param name="excludingPropertyNames">Excluding property names.</param>
		/// <returns>Generated list of meta item properties for code.</returns>
		public static string GenerateProperties(IMetaItem metaItem, int tabCount,
				OnGenerateExtendedTypeValue generateExtendedTypeValue, params string[] excludingPropertyNames) {
			return GenerateProperties(metaItem, tabCount, ",", generateExtendedTypeValue, excludingPropertyNames);
		}

		/// <summary>
		/// Generates list of meta item properties for code.
		/// </summary>
		/// <param name="metaItem">IMetaItem instance.</param>
		/// <param name="tabCount">Tab count.</param>
		/// <param name="delimiter">Property delimiter.</param>
		/// <param name="excludingPropertyNames">Excluding property names.</param>
		/// <returns>Generated list of meta item properties for code.</returns>
		public static string GenerateProperties(IMetaItem metaItem, int tabCount, string delimiter,
				params string[] excludingPropertyNames) {
			return GenerateProperties(metaItem, tabCount, delimiter, null, excludingPropertyNames);
		}

		/// <summary>
		/// Generates list of meta item properties for code.
		/// </summary>
		/// <param name="metaItem">IMetaItem instance.</param>
		/// <param name="tabCount">Tab count.</param>
		/// <param name="excludingPropertyNames">Excluding property names.</param>
		/// <returns>Generated list of meta item properties for code.</returns>
		public static string GenerateProperties(IMetaItem metaItem, int tabCount, params string[] excludingPropertyNames) {
			return GenerateProperties(metaItem, tabCount, ",", null, excludingPropertyNames);
		}

		/// <summary>
		/// Generates meta type alias.
		/// </summary>
		/// <param name="type">Type for which the name is returned.</param>
		/// <returns>Returns meta type alias.</returns>
		public static string GenerateTypeAlias(Type type) {
			if (type == typeof(Guid) || type == typeof(DateTime) || type == typeof(System.IO.Stream)) {
				return type.Name;
			}
			if (type == typeof(Boolean)) {
				return "bool";
			}
			if (type.IsEnum) {
				return type.FullName;
			}
			if (type == typeof(string)) {
				return "string";
			}
			if (type.IsPrimitive) {
				// Digits are stripped from the lowercased CLR name. Example: "Int32" becomes
				// "int32" and then "int", and "Double" becomes "double".
				return _typeAliasUnnecessaryChars.Replace(type.Name.ToLower(), string.Empty);
			}
			if (type.IsClass) {
				return type.Name;
			}
			return type.Name;
		}

		/// <summary>
		/// Generates meta type alias.
		/// </summary>
		/// <param name="type">Type for which the name is returned.</param>
		/// <param name="isCollection">True if the type is collection.</param>
		/// <returns>Returns meta type alias.</returns>
		public static string GenerateTypeAlias(Type type, bool isCollection) {
			return isCollection ? "Collection<" + GenerateTypeAlias(type) + ">" : GenerateTypeAlias(type);
		}

		/// <summary>
		/// Generates code for default value for the specified type.
		/// </summary>
		/// <param name="type">Type for which default value is generated.</param>
		/// <returns>Generated code for specified type default value.</returns>
		public static string GenerateDefValue(Type type) {
			return GenerateValue(ReflectionUtilities.GetDefValue(type));
		}

		/// <summary>
		/// Generates JS code for object with key value pair - type contain <key,value>.
		/// </summary>
		/// <param name="localizableStrings">Sring collection localization.</param>
		/// <returns>Returns code for object with key value pair. </returns>
		public static string GenerateMobileLocalizableStrings(SchemaLocalizableStringCollection localizableStrings) {
			// Duplicate names make ToDictionary throw.
			return GenerateMobileLocalizableStrings(localizableStrings.ToDictionary(key => key.Name, value => value.Value.ToString()));
		}

		/// <summary>
		/// Generates JS code for object with key value pair - type contain <key,value>.
		/// </summary>
		/// <param name="resourceSet">Resource set for localization.</param>
		/// <returns>Returns code for object with key value pair. </returns>
		public static string GenerateMobileLocalizableStrings(ResourceSet resourceSet) {
			return GenerateMobileLocalizableStrings(resourceSet.Cast<DictionaryEntry>().ToDictionary(r => r.Key.ToString(), r => r.Value.ToString()));
		}

		/// <summary>
		/// Generates JS code for object with key value pair - type contain <key,value>.
		/// </summary>
		/// <param name="stringCollection">String collection for localization.</param>
		/// <returns>Returns code for object with key value pair.</returns>
		public static string GenerateMobileLocalizableStrings(IDictionary<string, string> stringCollection) {
			// An empty collection yields empty text instead of an empty Ext.apply call.
			if (stringCollection.Count == 0) {
				return string.Empty;
			}
			var builder = new StringBuilder("Ext.apply(LocalizableStrings, {\n");
			var first = true;
			foreach (KeyValuePair<string, string> stringInfo in stringCollection) {
				if (!first) {
					builder.Append(",\n");
				}
				string name = stringInfo.Key;
				builder.Append("\"").Append(name).Append("\": ");
				string value = stringInfo.Value ?? string.Empty;
				value = value.Replace("\\", "\\\\");
				value = value.Replace("\"", "\\\"");
				// A value starting with "[" or "{" is emitted raw as JSON-like literal text
				// instead of a quoted string. Its quotes were already escaped above.
				if (value.StartsWith("[") || value.StartsWith("{")) {
					builder.Append(value);
				} else {
					builder.Append("\"").Append(value).Append("\"");
				}
				first = false;
			}
			builder.Append("\n});\n");
			return builder.ToString();
		}

		/// <summary>
		/// Generates string with preprocessor directives.
		/// </summary>
		/// <returns>Returns string with preprocessor directives.</returns>
		public static string GenerateIfPreprocessorDirective(string symbol) {
			return "#if " + symbol;
		}

		/// <summary>
		/// Generates string with endif preprocessor directive.
		/// </summary>
		/// <returns>Returns string with endif preprocessor directive.</returns>
		public static string GenerateEndifPreprocessorDirective() {
			return "#endif";
		}

		/// <summary>
		/// Generates C# code for getting <paramref name="entitySchemaColumn"/> value.
		/// </summary>
		/// <param name="entitySchemaColumn">Metadata object of column in the schema of the entity.</param>
		/// <param name="parameterPath">Parameter path. By default, <c>entity</c> is used.</param>
		/// <returns>C# code for getting <paramref name="entitySchemaColumn"/> value.</returns>
		public static string GenerateEntityColumnValue(EntitySchemaColumn entitySchemaColumn,
				string parameterPath = "entity") {
			string columnValueName = entitySchemaColumn.ColumnValueName;
			Type columnValueType = entitySchemaColumn.DataValueType.ValueType;
			string columnValueTypeName = GenerateTypeAlias(columnValueType);
			var sb = new StringBuilder();
			// Generated code reads the column only when it is loaded and otherwise uses the type's
			// default value. Example: a Guid column whose value is not loaded yields "Guid.Empty".
			sb.Append("(")
				.Append(parameterPath)
					.Append(".IsColumnValueLoaded(")
						.Append(parameterPath)
							.Append(".Schema.Columns.GetByName(\"")
								.Append(entitySchemaColumn.Name)
								.Append("\").ColumnValueName) ? ")
			.Append(parameterPath)
					.Append(".GetTypedColumnValue<")
						.Append(columnValueTypeName)
						.Append(">(\"")
						.Append(columnValueName)
						.Append("\") : ")
			.Append(GenerateDefValue(columnValueType))
			.Append(")");
			return sb.ToString();
		}

		/// <summary>
		/// Generates string with byte array that contains passed string source ready for code
		/// insert.
		/// </summary>
		/// <param name="source">String source.</param>
		/// <returns>String with byte array.</returns>
		public static string GetByteArrayStringForCodeGeneration(string source) {
			// A null source is zipped as empty text, so the output is always a valid array
			// initializer.
			byte[] byteSource = CompressionUtilities.Zip(Encoding.UTF8.GetBytes(source ?? string.Empty));
			return "new byte[] { " + byteSource.GetItemsString(",") + " }";
		}
		/// <summary>
		/// Converts handling in braces text to code and appends it into StringBuilder.
		/// </summary>
		/// <param name="codeString">Handling text.</param>
		/// <param name="finalCodeString">StringBuilder.</param>
		/// <example>
		/// Sample:<br />
		/// Formula: "Var1 = "work"/3600, Var2 = 58"<br />
		/// Result of method invocation for this formula:<br />
		/// Code: "Var1 = "work"/((decimal)3600), Var2 = 58"<br />
		/// Macros: "Var1 = "work"/3600, Var2 = 58"<br />
		/// </example>
		public static void ConvertToCodeConstString(string codeString, StringBuilder finalCodeString) {
			// Text inside string literals is copied unchanged, and only the code between literals
			// goes through the decimal conversion, so digits or slashes inside quotes are never
			// rewritten.
			int start = 0;
			foreach (Match constantMacrosMatch in _regexConstString.Matches(codeString)) {
				if (constantMacrosMatch.Groups.Count != 2) {
					continue;
				}
				string constBeforeParameterValue = codeString.Substring(start,
					constantMacrosMatch.Groups[1].Index - start);
				if (constBeforeParameterValue.Length > 0) {
					finalCodeString.Append(ConvertToDecimalsInCode(constBeforeParameterValue));
				}
				finalCodeString.Append(constantMacrosMatch.Groups[1].Value);
				// Resumes scanning after the literal, so the tail after the last literal is
				// converted below.
				start = constantMacrosMatch.Groups[1].Index + constantMacrosMatch.Groups[1].Length;
			}
			// With no literal at all, start stays 0 and the whole string is converted in one go.
			if (start < codeString.Length) {
				finalCodeString.Append(ConvertToDecimalsInCode(codeString.Substring(start)));
			}
		}

		/// <summary>
		/// Converts LookupValue macroses to code.
		/// </summary>
		/// <param name="code">Code.</param>
		/// <example>
		/// Sample:<br />
		/// Formula: "[#Lookup.f9937291-6ced-4f0b-a879-c8801d684e49.6d6fb316-9ea5-4859-be2a-b772476fb9d6#]"<br />
		/// Result of method invocation for this formula:<br />
		/// Code: "new Guid("6d6fb316-9ea5-4859-be2a-b772476fb9d6")"<br />
		/// Macros: "[#Lookup.f9937291-6ced-4f0b-a879-c8801d684e49.6d6fb316-9ea5-4859-be2a-b772476fb9d6#]"<br />
		/// </example>
		public static void ConvertToCodeLookupValueMacros(StringBuilder code) {
			foreach (Match match in _regexLookupValueMacros.Matches(code.ToString())) {
				if (match.Groups.Count != 3) {
					continue;
				}
				string value = match.Groups[2].Value;
				Guid result;
				bool isGuid = Guid.TryParse(value, out result);
				// A macro whose second part is not a GUID is left in the code unchanged.
				if (!isGuid) {
					continue;
				}
				string convertString = "new Guid(\"" + value + "\")";
				// StringBuilder.Replace replaces every occurrence, so a macro repeated in the
				// formula is converted once and later matches of the same text do nothing.
				code.Replace(match.Value, convertString);
			}
		}

		/// <summary>
		/// Converts system variable macroses to code.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="code">Code.</param>
		/// <example>
		/// Sample:<br />
		/// Formula: "[#SysVariable.CurrentUserId#]"<br />
		/// Result of method invocation for this formula:<br />
		/// Code: "((Guid)UserConnection.SystemValueManager.GetValue(UserConnection, "CurrentUserId"))"<br />
		/// Macros: "[#SysVariable.CurrentUserId#]"<br />
		/// </example>
		public static void ConvertToCodeSysVariableMacros(UserConnection userConnection, StringBuilder code) {
			// CurrentTime is replaced first with today's date plus the time-of-day value.
			// Otherwise the general loop below would cast it to the variable's own value type.
			ConvertToCodeCurrentTimeSysVariableMacrosOnly(code);
			foreach (Match match in _regexSysVariableMacros.Matches(code.ToString())) {
				if (match.Groups.Count != 2) {
					continue;
				}
				// The variable's declared value type decides the cast in the generated code.
				SystemValue sysValue = userConnection.SystemValueManager.GetInstanceByName(match.Groups[1].Value);
				string convertString = "((" + sysValue.ValueType.ValueType.Name +
					")" +
					"UserConnection.SystemValueManager.GetValue(UserConnection, \"" +
					sysValue.Name +
					"\"))";
				code.Replace(match.Value, convertString);
			}
		}

		/// <summary>
		/// Converts boolean value macroses to code.
		/// </summary>
		/// <param name="sb">Code.</param>
		/// <example>
		/// Sample:<br />
		/// Formula: "[#BooleanValue.False#]"<br />
		/// Result of method invocation for this formula:<br />
		/// Code: "false"<br />
		/// Macros: "[#BooleanValue.False#]"<br />
		/// </example>
		public static void ConvertToCodeBooleanMacros(StringBuilder sb) {
			foreach (Match match in _regexBooleanMacros.Matches(sb.ToString())) {
				// The captured word is lowercased as-is, so only "True" or "False" produce valid
				// C# literals.
				sb.Replace(match.Value, match.Groups[1].Value.ToLower());
			}
		}

		/// <summary>
		/// Converts system settings value macroses to code.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="code">Code.</param>
		/// <param name="getCodeConvertionTemplateSysSettings">Default generation template.</param>
		/// <example>
		/// Sample:<br />
		/// Formula: "[#SysSettings.UseEntityChangeMonitoring#]"<br />
		/// Code: "((Boolean)SysSettings.GetValue(UserConnection, "UseEntityChangeMonitoring"))"<br />
		/// Macros: "[#SysSettings.UseEntityChangeMonitoring#]"<br />
		/// </example>
		public static void ConvertToCodeSysSettingsMacros(UserConnection userConnection, StringBuilder code,
			Func<string, string, string> getCodeConvertionTemplateSysSettings = null) {
			getCodeConvertionTemplateSysSettings = getCodeConvertionTemplateSysSettings ??
				GetCodeConvertionTemplateSysSettings;
			// An explicit type written in the macro, such as "<Boolean>", skips the database
			// lookup of the setting's value type.
			foreach (Match match in GetRegexSysSettingsMacros().Matches(code.ToString())) {
				GroupCollection groups = match.Groups;
				var sysSettingsCode = groups[1].Value;
				var valueTypeName = groups[2].Success
					? groups[2].Value : GetSysSettingsValueTypeName(userConnection, sysSettingsCode);
				var convertString = getCodeConvertionTemplateSysSettings(valueTypeName, sysSettingsCode);
				code.Replace(match.Value, convertString);
			}
		}

		/// <summary>
		/// Converts TimeValue macroses to code.
		/// </summary>
		/// <param name="sb">Code.</param>
		/// <example>
		/// Sample:<br />
		/// Formula: "[#TimeValue.Test1Param#]"<br />
		/// Code: "Convert.ToDateTime("00:00").TimeOfDay"<br />
		/// </example>
		public static void ConvertToCodeTimeSpanValueMacros(StringBuilder sb) {
			foreach (Match match in _regexTimeValueMacros.Matches(sb.ToString())) {
				if (match.Groups.Count != 2) {
					continue;
				}
				sb.Replace(match.Value, "Convert.ToDateTime(\"" + match.Groups[1].Value + "\").TimeOfDay");
			}
		}

		/// <summary>
		/// Converts DateTime value macroses to code.
		/// </summary>
		/// <param name="sb">Code.</param>
		/// <example>
		/// Sample:<br />
		/// Formula: "[#DateTimeValue.Test1Param#]"<br />
		/// Code: "new DateTime(636020433643867792)"<br />
		/// </example>
		public static void ConvertToCodeDateTimeValueMacros(StringBuilder sb, Regex dateTimeRegex) {
			foreach (Match match in dateTimeRegex.Matches(sb.ToString())) {
				if (match.Groups.Count != 2) {
					continue;
				}
				sb.Replace(match.Value, ConvertToCodeDateTime(match.Groups[1].Value));
			}
		}

		/// <summary>
		/// Converts all DateTime and TimeSpan value macroses to code.
		/// </summary>
		public static void ConvertToCodeAllDateTimeValuesMacros(StringBuilder sb) {
			// Order matters. A formula that consists of nothing but a TimeValue macro becomes a
			// DateTime first. Any TimeValue left after that is embedded in a larger expression and
			// becomes a TimeSpan through TimeOfDay. Reversing the first two calls would turn the
			// standalone case into a TimeSpan too.
			ConvertToCodeDateTimeValueMacros(sb, _regexTimeValueMacrosOnly);
			ConvertToCodeTimeSpanValueMacros(sb);
			ConvertToCodeDateTimeValueMacros(sb, _regexDateValueMacros);
			ConvertToCodeDateTimeValueMacros(sb, _regexDateTimeValueMacros);
		}

		/// <summary>
		/// Converts sampling column value macroses to code.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="code">Code.</param>
		/// <param name="packageUId">Package unique identifier.</param>
		/// <param name="parameter">Sampling context parameter.</param>
		public static void ConvertToCodeSamplingColumnValueMacros(UserConnection userConnection, StringBuilder code,
				Guid packageUId, ProcessSchemaParameter parameter) {
			if (parameter == null) {
				return;
			}
			foreach (Match match in _regexSamplingColumnValueMacros.Matches(code.ToString())) {
				if (match.Groups.Count != 2) {
					continue;
				}
				// The schema depends only on the parameter, but it is resolved again for every
				// macro match.
				EntitySchema entitySchema = userConnection.EntitySchemaManager
					.GetInstanceFromMetaData(parameter.ReferenceSchemaUId, userConnection, packageUId);
				EntitySchemaColumn column = entitySchema.GetSchemaColumnByMetaPath(match.Groups[1].Value);
				code.Replace(match.Value, GenerateEntityColumnValue(column, "entity"));
			}
		}

		/// <summary>
		/// Converts entity schema column value macroses to code.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="sb">Code.</param>
		/// <param name="recordIdPath">RecordId parameter path.</param>
		public static void ConvertToCodeEntityColumnValueMacros(UserConnection userConnection, StringBuilder sb,
				string recordIdPath) {
			foreach (Match match in _regexEntityColumnValueMacros.Matches(sb.ToString())) {
				if (!match.Success) {
					continue;
				}
				var entitySchemaUId = match.Groups["EntitySchemaUId"].Value;
				var entitySchemaColumnMetaPath = match.Groups["EntitySchemaColumnMetaPath"].Value;
				EntitySchemaManager entitySchemaManager = userConnection.EntitySchemaManager;
				// Here the schema is resolved by UId alone, not by package as in the sampling
				// conversion.
				EntitySchema entitySchema = entitySchemaManager.GetInstanceByUId(new Guid(entitySchemaUId));
				EntitySchemaColumn column = entitySchema.GetSchemaColumnByMetaPath(entitySchemaColumnMetaPath);
				var colValue = "((" + column.ValueType.Name + ")ValueProvider.GetEntityColumnValue(new Guid(\"" +
					entitySchemaUId +
					"\"), \"" +
					recordIdPath +
					"\", \"" +
					entitySchemaColumnMetaPath +
					"\"))";
				sb.Replace(match.Value, colValue);
			}
		}

		#endregion
	}
}
