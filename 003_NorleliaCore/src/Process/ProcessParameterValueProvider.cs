namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using System.Text.RegularExpressions;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: ProcessParameterValueProvider

	/// <summary>
	/// Gives the values of the parameters of a running process: stored values, constants,
	/// mappings to other parameters and formulas, which are worked out by the script engine.
	/// </summary>
	public class ProcessParameterValueProvider
	{

		#region Constants: Private

		private const string VariableNamePrefix = "__p";

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly Guid _processUId;
		private readonly Process _process;
		private readonly BaseProcessSchema _schema;
		private IProcessParameterStore _parameterStore;
		private IFlowSchemaGenerator _flowSchemaGenerator;

		#endregion

		#region Constructors: Public

		public ProcessParameterValueProvider(UserConnection userConnection, Process process)
			: this(userConnection, process, new ProcessParameterMemoryStore()) { }

		public ProcessParameterValueProvider(UserConnection userConnection, Process process,
				IProcessParameterStore parameterStore)
			: this(userConnection, process.UId, process.BaseProcessSchema, parameterStore) {
			_process = process;
		}

		/// <summary>
		/// Makes a provider for the parameters stored under <paramref name="processUId"/> (a running
		/// process, or the schema itself when its values are checked).
		/// </summary>
		public ProcessParameterValueProvider(UserConnection userConnection, Guid processUId, BaseProcessSchema schema,
				IProcessParameterStore parameterStore) {
			_userConnection = userConnection;
			_processUId = processUId;
			_schema = schema;
			_parameterStore = parameterStore;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Generator of the flow schema of the process.
		/// </summary>
		internal IFlowSchemaGenerator FlowSchemaGenerator {
			get {
				return _flowSchemaGenerator ?? (_flowSchemaGenerator = _schema?.DependencyFactory.FlowSchemaGenerator);
			}
			set {
				_flowSchemaGenerator = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Store of the parameter values.
		/// </summary>
		public IProcessParameterStore ProcessParameterStore {
			get {
				return _parameterStore;
			}
			set {
				_parameterStore = value;
			}
		}

		#endregion

		#region Methods: Private

		private Guid ProcessUId {
			get {
				return _process == null ? _processUId : _process.UId;
			}
		}

		private static object ConvertValue(string value, Type valueType) {
			if (valueType == null || valueType == typeof(string) || value == null) {
				return value;
			}
			if (valueType == typeof(Guid)) {
				return string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value);
			}
			if (string.IsNullOrEmpty(value)) {
				return valueType.IsValueType ? Activator.CreateInstance(valueType) : null;
			}
			if (valueType.IsEnum) {
				return Enum.Parse(valueType, value);
			}
			return Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
		}

		private Type GetParameterValueType(ProcessParameterInfo parameterInfo) {
			DataValueType dataValueType = _userConnection?.DataValueTypeManager?.FindInstanceByUId(
				parameterInfo.DataValueTypeUId);
			return dataValueType?.ValueType;
		}

		private Type FindParameterValueType(ProcessParameterMapInfo mapInfo) {
			IFlowSchemaGenerator generator = FlowSchemaGenerator;
			ProcessSchemaParameter parameter = generator?.FindProcessSchemaParameter(mapInfo);
			return parameter?.DataValueType?.ValueType ?? typeof(object);
		}

		private string PrepareExpression(string expression, IDictionary<string, Tuple<object, Type>> variables,
				bool readValues) {
			var sb = new StringBuilder(expression);
			int index = 0;
			foreach (Match match in GeneratorUtilities.GetRegexParameterMacros().Matches(expression)) {
				if (!BaseFlowSchemaGenerator<ProcessSchema>.TryGetParameterMapPath(match.Groups[1].Value,
						out ProcessParameterMapInfo mapInfo)) {
					continue;
				}
				string variableName = VariableNamePrefix + index++;
				Type valueType = FindParameterValueType(mapInfo);
				object value = readValues
					? GetParameterValue(mapInfo, false)
					: (valueType.IsValueType ? Activator.CreateInstance(valueType) : null);
				if (value != null && (valueType == typeof(object) || !valueType.IsInstanceOfType(value))) {
					valueType = value.GetType();
				}
				variables[variableName] = new Tuple<object, Type>(value, valueType);
				sb.Replace(match.Value, variableName);
			}
			IEnumerable<ExpressionConverter> convertors = FlowSchemaGenerator != null
				? FlowSchemaGenerator.ExpressionConvertors
				: FlowSchemaGeneratorUtilities.ExpressionConvertors;
			foreach (ExpressionConverter convertor in convertors) {
				convertor(_userConnection, sb);
			}
			return sb.ToString();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the value of the parameter that <paramref name="parameterMapInfo"/> refers to:
		/// the stored value when there is one, else the constant, the mapped parameter or the
		/// formula of the parameter.
		/// </summary>
		public object GetParameterValue(ProcessParameterMapInfo parameterMapInfo, bool isReexecution) {
			string path = parameterMapInfo.MapPath;
			if (!string.IsNullOrEmpty(parameterMapInfo.SubParameterMetaPath)) {
				path = FlowSchemaGeneratorUtilities.GetProcessParameterPath(path, parameterMapInfo.SubParameterMetaPath);
			}
			if (_parameterStore.ContainsParameterPath(ProcessUId, path)) {
				return _parameterStore.FindParameterValue(ProcessUId, path);
			}
			ProcessParameterInfo parameterInfo = _parameterStore.FindParameterInfo(ProcessUId, path);
			if (parameterInfo == null) {
				return null;
			}
			switch (parameterInfo.Source) {
				case ProcessSchemaParameterValueSource.Mapping:
					return GetParameterValue(FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(
						parameterInfo.Value), isReexecution);
				case ProcessSchemaParameterValueSource.Script:
					return EvalExpression(parameterInfo.Value, GetParameterValueType(parameterInfo));
				case ProcessSchemaParameterValueSource.None:
					return null;
				default:
					return ConvertValue(parameterInfo.Value, GetParameterValueType(parameterInfo));
			}
		}

		/// <summary>
		/// Works out a formula: its parameter macros are replaced with the parameter values and its
		/// system macros with code (which calls this provider as ValueProvider), then the script engine evaluates it.
		/// </summary>
		public object EvalExpression(string expression, Type resultType) {
			var variables = new Dictionary<string, Tuple<object, Type>>();
			string code = PrepareExpression(expression, variables, true);
			using (IScriptSession session = ScriptEngine.CreateSession()) {
				session.SetVariable("UserConnection", _userConnection, typeof(UserConnection));
				session.SetVariable("ValueProvider", this, typeof(ProcessParameterValueProvider));
				foreach (KeyValuePair<string, Tuple<object, Type>> variable in variables) {
					session.SetVariable(variable.Key, variable.Value.Item1, variable.Value.Item2);
				}
				return session.Eval(code, resultType);
			}
		}

		/// <summary>
		/// Works out a formula and returns its value as <typeparamref name="T"/>.
		/// </summary>
		public T EvalExpression<T>(string expression) {
			object value = EvalExpression(expression, typeof(T));
			return value == null ? default(T) : (T)value;
		}

		/// <summary>
		/// Checks that a formula compiles and gives a value of <paramref name="resultType"/>.
		/// </summary>
		public void ValidateExpression(string expression, Type resultType) {
			var variables = new Dictionary<string, Tuple<object, Type>>();
			string code = PrepareExpression(expression, variables, false);
			using (IScriptSession session = ScriptEngine.CreateSession()) {
				session.SetVariable("UserConnection", _userConnection, typeof(UserConnection));
				session.SetVariable("ValueProvider", this, typeof(ProcessParameterValueProvider));
				foreach (KeyValuePair<string, Tuple<object, Type>> variable in variables) {
					session.SetVariable(variable.Key, variable.Value.Item1, variable.Value.Item2);
				}
				session.Validate(code, resultType);
			}
		}

		/// <summary>
		/// Returns the value of the column at <paramref name="columnMetaPath"/> of the record of the schema
		/// <paramref name="entitySchemaUId"/> whose identifier the parameter at <paramref name="recordIdMapPath"/>
		/// holds; null when the parameter holds no identifier or no such record exists.
		/// </summary>
		public object GetEntityColumnValue(Guid entitySchemaUId, string recordIdMapPath, string columnMetaPath) {
			object recordId = GetParameterValue(FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(
				recordIdMapPath), false);
			if (recordId == null) {
				return null;
			}
			EntitySchema entitySchema = _userConnection.EntitySchemaManager.GetInstanceByUId(entitySchemaUId);
			var query = new EntitySchemaQuery(entitySchema);
			string columnName = query.AddColumn(entitySchema.GetSchemaColumnPathByMetaPath(columnMetaPath)).Name;
			Entity entity = query.GetEntity(_userConnection, recordId);
			// An empty column gives the default of its type: the formulas cast the value to it.
			Type valueType = entitySchema.GetSchemaColumnByMetaPath(columnMetaPath).ValueType;
			return entity?.GetColumnValue(columnName) ?? (valueType.IsValueType ? Activator.CreateInstance(valueType) : null);
		}

		/// <summary>
		/// Creates an entity of the schema with the given identifier.
		/// </summary>
		public object CreateEntity(Guid entitySchemaUId) {
			EntitySchema entitySchema = _userConnection.EntitySchemaManager.GetInstanceByUId(entitySchemaUId);
			return entitySchema.CreateEntity(_userConnection);
		}

		#endregion

	}

	#endregion

}
