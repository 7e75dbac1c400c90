/*
 * Reads the parameters of a process schema element one at a time and turns each into a typed value
 * through the DataReader interface. Read() moves through the schema parameters, and
 * Read(ProcessSchemaParameter) fills the per-parameter state: name, raw string, value source, the
 * resolved store path and flags. The typed getters then use that state, so each must be called
 * after Read and before the next Read. When a process is bound, values come first from the process
 * parameter store, following mapping links between stored parameters, then from script evaluation,
 * and last from parsing the raw schema string. The internal constructors build a constant-only
 * reader that never touches a store.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Common;
	using Norlelia.Core.Entities;
	#endregion

	public partial class ProcessParametersDataReader: DataReader
	{
		#region Constructors: Internal

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessParametersDataReader"/> class.
		/// </summary>
		/// <param name="schemaElementParameters">Schema parameters collection.</param>
		internal ProcessParametersDataReader(IEnumerable<ProcessSchemaParameter> schemaElementParameters) {
			ValidateUtilities.CheckArgumentNull(schemaElementParameters, "schemaElementParameters");
			_schemaElementParameters = schemaElementParameters;
			// Constant-only mode: FindProcessParameter and GetCanUseParameterStore return early,
			// so the store, the path set and the path function stay unset and are never read.
			_readConstValues = true;
			_isReexecution = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessParametersDataReader"/> class.
		/// </summary>
		/// <param name="schemaElementParameters">Schema parameters collection.</param>
		/// <param name="valueProvider">Process parameters value provider</param>
		internal ProcessParametersDataReader(IEnumerable<ProcessSchemaParameter> schemaElementParameters,
				ProcessParameterValueProvider valueProvider)
			: this (schemaElementParameters) {
			// _readConstValues stays true from the chained constructor, so the provider is only
			// used for scripts, entities and mappings, never for stored values.
			_valueProvider = valueProvider;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessParametersDataReader"/> class.
		/// </summary>
		/// <param name="processUId">Process UId.</param>
		/// <param name="schemaParameters">Schema parameters collection.</param>
		/// <param name="valueProvider">Process parameters value provider</param>
		/// <param name="isReexecution">Is schema reexecution. True if process schema or flow schema reexecuting.</param>
		public ProcessParametersDataReader(Guid processUId, IEnumerable<ProcessSchemaParameter> schemaParameters,
				ProcessParameterValueProvider valueProvider, bool isReexecution = false) {
			ValidateUtilities.CheckArgumentEmpty(processUId, "processUId");
			ValidateUtilities.CheckArgumentNull(schemaParameters, "schemaElementParameters");
			ValidateUtilities.CheckArgumentNull(valueProvider, "valueProvider");
			ValidateUtilities.CheckArgumentNull(valueProvider.ProcessParameterStore, "processParameterStore");

			_processUId = processUId;
			_schemaElementParameters = schemaParameters;
			_valueProvider = valueProvider;
			_parameterStore = valueProvider.ProcessParameterStore;
			// Store-backed mode: schema values may be replaced by values held in the parameter
			// store for this process.
			_readConstValues = false;
			_isReexecution = isReexecution;
			// Stored parameters are keyed by paths built from the parameter UId, and this default
			// builds them from the UId alone.
			_getProcessParameterPath = FlowSchemaGeneratorUtilities.GetProcessParameterPath;
			// Snapshot of the paths that hold stored values, taken once at construction;
			// GetHasValue checks against this set, so values added to the store later are not
			// seen.
			_parameterPaths = _parameterStore.GetProcessParameterPathes(processUId);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessParametersDataReader"/> class.
		/// </summary>
		/// <param name="processUId">Process UId.</param>
		/// <param name="schemaElementUId">Schema element UId.</param>
		/// <param name="schemaParameters">Schema parameters collection.</param>
		/// <param name="valueProvider">Process parameters value provider</param>
		/// <param name="isReexecution">Is schema reexecution. True if process schema or flow schema reexecuting.</param>
		public ProcessParametersDataReader(Guid processUId, Guid schemaElementUId, IEnumerable<ProcessSchemaParameter> schemaParameters,
				ProcessParameterValueProvider valueProvider, bool isReexecution = false)
			: this(processUId, schemaParameters, valueProvider, isReexecution) {
			ValidateUtilities.CheckArgumentEmpty(schemaElementUId, "schemaElementUId");
			_schemaElementUId = schemaElementUId;
			// Replaces the default path builder so paths also carry the element UId; this is
			// allowed for a readonly field because it still runs inside a constructor.
			_getProcessParameterPath = parameterUId => {
				return FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameterUId, _schemaElementUId);
			};
		}

		#endregion

		#region Constants: Private

		/// <summary>
		/// Max parameter link count.
		/// </summary>
		private const int MaxParameterLinkCount = 100;

		/// <summary>
		/// "Norlelia.Core".
		/// </summary>
		private const string NorleliaCoreResource = "Norlelia.Core";

		#endregion

		#region Fields: Private

		private readonly ProcessParameterValueProvider _valueProvider;

		/// <summary>
		/// Maps a schema parameter UId to its store path; set in the public constructors, null in
		/// constant-only mode.
		/// </summary>
		private readonly Func<Guid, string> _getProcessParameterPath;

		private readonly Guid _processUId;

		private readonly Guid _schemaElementUId;

		private readonly bool _readConstValues;

		private readonly bool _isReexecution;

		/// <summary>
		/// Null in constant-only mode; GetHasValue is only reached after GetCanUseParameterStore
		/// has already returned false there, or behind that check with &amp;&amp;.
		/// </summary>
		private readonly HashSet<string> _parameterPaths;

		#endregion

		#region Properties: Private

		/// <summary>
		/// Parameter enumerator.
		/// </summary>
		private IEnumerator<ProcessSchemaParameter> Enumerator {
			get {
				// After Dispose or Close, any Read() or getter that needs the enumerator fails
				// here.
				if (_isDisposed) {
					throw new ObjectDisposedException("ProcessSchemaParameterCollection");
				}
				// Created on first access, so the first Read() starts the enumeration; the same
				// enumerator is shared with ConvertToEntityColumnMappingValues and
				// GetValue<TValue>, which read its Current item.
				return _enumerator ?? (_enumerator = _schemaElementParameters.GetEnumerator());
			}
		}

		private Dictionary<string, ProcessParameterInfo> ProcessParameters {
			get {
				// Loaded lazily once per reader; without a store this is an empty dictionary,
				// which makes FindProcessParameter skip the lookup.
				if (!_isProcessParametersInitialized) {
					_processParameters = ParameterStore != null
						? LoadProcessParameters(_processUId)
						: new Dictionary<string, ProcessParameterInfo>();
					_isProcessParametersInitialized = true;
				}
				return _processParameters;
			}
		}

		#endregion

		#region Properties: Internal

		internal IProcessParameterStore ParameterStore {
			get {
				return _parameterStore;
			}
		}

		#endregion

		#region Properties: Public

		public override string CurrentName {
			get {
				return _currentName;
			}
		}

		public override object CurrentValue {
			get {
				// Returns the type default when the parameter has no source or an empty string;
				// otherwise the unconverted raw string, which for scripts is the expression text.
				if (_isNullOrEmpty) {
					return _defValue;
				}
				return _currentStringValue;
			}
		}

		#endregion

		#region Methods: Private

		private bool GetHasValue(string path) {
			// True only when the path is known to the store snapshot taken in the constructor.
			return path.IsNotNullOrEmpty() && _parameterPaths.Contains(path);
		}

		private Dictionary<string, ProcessParameterInfo> LoadProcessParameters(Guid processUId) {
			var processParameters = new Dictionary<string, ProcessParameterInfo>();
			// Each stored parameter info is keyed by its path; Dictionary.Add throws if the store
			// returns the same path twice.
			foreach (var processParameterPath in ParameterStore.GetParameterInfoPathes(processUId)) {
				ProcessParameterInfo processParameter = ParameterStore.GetParameterInfo(processUId, processParameterPath);
				processParameters.Add(processParameterPath, processParameter);
			}
			return processParameters;
		}

		private string GetProcessParameterPath(Guid parameterUId) {
			return _getProcessParameterPath.Invoke(parameterUId);
		}

		private void CheckMaxParameterLinkCount(int loopCount, string sourceParameterName) {
			// The check runs after the increment, so the 100th hop throws, and the message names
			// the schema parameter that started the chain.
			if (loopCount == MaxParameterLinkCount) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString(NorleliaCoreResource, "ProcessParametersDataReader.Exception.MaxLoopCountIsReached"),
						sourceParameterName));
			}
		}

		private ProcessParameterInfo FindProcessParameter(ProcessSchemaParameter schemaParameter) {
			if (_readConstValues) {
				return null;
			}
			// _ownParameterPath keeps the parameter's own path, while _parameterPath may move to
			// the end of a mapping chain; GetCanUseParameterStore compares the two during
			// reexecution.
			_ownParameterPath = GetProcessParameterPath(schemaParameter.UId);
			_parameterPath = _ownParameterPath;
			if (ProcessParameters.Count == 0) {
				return null;
			}
			string sourceParameterName = schemaParameter.Name;
			// _parameterPath is passed by ref so it ends up as the path of the last parameter
			// reached, and later store reads use that path.
			return FindParameterInfo(sourceParameterName, ref _parameterPath);
		}

		private ProcessParameterInfo FindParameterInfo(string sourceParameterName, ref string sourceParameterPath) {
			ProcessParameterInfo foundedProcessParameter;
			Dictionary<string, ProcessParameterInfo> parameters = ProcessParameters;
			// On reexecution the chain starts from the initial source: if the own entry is missing
			// or was not initially a mapping, it is returned as is (null when missing). If it was,
			// the walk continues from its initial target path.
			if (_isReexecution) {
				if (!parameters.TryGetValue(sourceParameterPath, out foundedProcessParameter)
						|| foundedProcessParameter.InitialSource != ProcessSchemaParameterValueSource.Mapping) {
					return foundedProcessParameter;
				}
				sourceParameterPath = foundedProcessParameter.InitialValue;
			}
			int loopCount = 0;
			// Follows mappings: an entry whose Source is Mapping names the next path in its Value.
			// For example, A (Mapping, "B") then B (ConstValue) gives one hop and returns B with
			// the path "B". If the chain reaches a missing path, TryGetValue leaves the variable
			// null and null is returned.
			while (parameters.TryGetValue(sourceParameterPath, out foundedProcessParameter)
					&& foundedProcessParameter.Source == ProcessSchemaParameterValueSource.Mapping) {
				loopCount++;
				sourceParameterPath = foundedProcessParameter.Value;
				CheckMaxParameterLinkCount(loopCount, sourceParameterName);
			}
			return foundedProcessParameter;
		}

		private bool TryParseDateValue(string sourceValue, out string result) {
			result = string.Empty;
			Match match = GeneratorUtilities.GetRegexDateValueMacros().Match(sourceValue);
			if (match.Success) {
				// Group 1 of the macro regex holds the inner date text; the time and date-time
				// helpers below use the same group.
				result = match.Groups[1].Value;
				return true;
			}
			return false;
		}

		private bool TryParseTimeValue(string sourceValue, out string result) {
			result = string.Empty;
			Match match = GeneratorUtilities.GetRegexTimeValueMacros().Match(sourceValue);
			if (match.Success) {
				result = match.Groups[1].Value;
				return true;
			}
			return false;
		}

		private bool TryParseDateTimeValue(string sourceValue, out string result) {
			result = string.Empty;
			Match match = GeneratorUtilities.GetRegexDateTimeValueMacros().Match(sourceValue);
			if (match.Success) {
				result = match.Groups[1].Value;
				return true;
			}
			return false;
		}

		private bool TryParseDateValue(string parameterValue, out DateTime result) {
			string stringValue;
			if (TryParseDateValue(parameterValue, out stringValue)) {
				// Date macro: only the date part of the converted value is kept.
				// Convert.ToDateTime throws if the inner text is not a date.
				result = Convert.ToDateTime(stringValue).Date;
				return true;
			}
			result = DateTime.MinValue;
			return false;
		}

		private bool TryParseTimeValue(string parameterValue, out TimeSpan result) {
			string stringValue;
			if (TryParseTimeValue(parameterValue, out stringValue)) {
				result = Convert.ToDateTime(stringValue).TimeOfDay;
				return true;
			}
			// On failure the out values are MinValue defaults, which callers ignore because they
			// check the return value first.
			result = TimeSpan.MinValue;
			return false;
		}

		private bool TryParseDateTimeValue(string parameterValue, out DateTime result) {
			string stringValue;
			if (TryParseDateTimeValue(parameterValue, out stringValue)) {
				result = Convert.ToDateTime(stringValue);
				return true;
			}
			result = DateTime.MinValue;
			return false;
		}

		private bool TryParseLookupValue(string sourceValue, out string result) {
			result = string.Empty;
			Match match = GeneratorUtilities.GetRegexLookupValueMacros().Match(sourceValue);
			if (match.Success) {
				// Lookup macros keep their value in group 2, and an empty capture counts as no
				// match because the result is compared with the empty string.
				result = match.Groups[2].Value;
			}
			return result != string.Empty;
		}

		private object ConvertToEntityColumnMappingValues() {
			EntityColumnMappingCollection sourceMappings =
				EntityColumnMappingCollection.DeserializeValue(Enumerator.Current.SourceValue);
			var mappingValue = new EntityColumnMappingValues(new Dictionary<string, object>(), new Dictionary<string,string>());
			Dictionary<string, object> columnValues = mappingValue.Values;
			foreach (EntityColumnMappingItem columnMappingItem in sourceMappings) {
				string columnMetaPath = columnMappingItem.ColumnMetaPath;
				string valueString = columnMappingItem.Value.Value;
				// EntityMapping items are not resolved here; only their meta path and value string
				// are recorded for a later fetch.
				if(columnMappingItem.Value.Source == ProcessSchemaParameterValueSource.EntityMapping) {
					mappingValue.FetchMetaPathes.Add(columnMetaPath, valueString);
				}
				else if (!StringUtilities.IsNullOrEmpty(valueString)) {
					LinkedList<ProcessParameterMapInfo> parameterMapInfos =
						BaseFlowSchemaGenerator<ProcessSchema>.GetParameterMapData(valueString);
					// A value that is exactly a process parameter binding gets its value from the
					// provider through the first map entry; anything else is parsed as a literal
					// or script.
					if (BaseFlowSchemaGenerator<ProcessSchema>.GetIsProcessParameterBinding(parameterMapInfos, valueString)) {
						ProcessParameterMapInfo parameterMapInfo = parameterMapInfos.First.Value;
						object columnValue = _valueProvider.GetParameterValue(parameterMapInfo, false);
						// Adding a column meta path a second time throws, because Add is used.
						columnValues.Add(columnMetaPath, columnValue);
					} else {
						FillEntityColumnValues(columnValues, columnMetaPath, columnMappingItem.Value);
					}
				}
			}
			return mappingValue;
		}

		private void FillEntityColumnValues(Dictionary<string, object> columnValues, string metaPath,
			ProcessSchemaParameterValue parameterValue) {
			object value;
			Guid valueGuid;
			DateTime valueDate;
			TimeSpan valueTime;
			// The order of the checks matters: script first, then lookup (which also takes a plain
			// GUID string), then date-time before date, then time. Anything left stays the raw
			// string.
			if (GetIsScriptValueSource(parameterValue.Source)) {
				DataValueType dataValueType = parameterValue.DataValueType;
				// Without a declared data type the script is evaluated as object; otherwise as the
				// declared runtime type.
				value = dataValueType == null ? _valueProvider.EvalExpression<object>(parameterValue.Value) :
					_valueProvider.EvalExpression(parameterValue.Value, dataValueType.ValueType);
				columnValues.Add(metaPath, value);
				return;
			}
			//if is lookup
			if (TryParseLookupValue(parameterValue.Value, out valueGuid)) {
				columnValues.Add(metaPath, valueGuid);
				return;
			}
			//if is date time
			if (TryParseDateTimeValue(parameterValue.Value, out valueDate)) {
				columnValues.Add(metaPath, valueDate);
				return;
			}
			//if is date
			if (TryParseDateValue(parameterValue.Value, out valueDate)) {
				columnValues.Add(metaPath, valueDate);
				return;
			}
			//if is time
			if (TryParseTimeValue(parameterValue.Value, out valueTime)) {
				columnValues.Add(metaPath, valueTime);
				return;
			}
			value = parameterValue.Value;
			columnValues.Add(metaPath, value);
		}

		private bool TryParseLookupValue(string parameterValue, out Guid value) {
			string stringValue;
			if (TryParseLookupValue(parameterValue, out stringValue)) {
				// A matched macro must hold a valid GUID or this constructor throws; without a
				// macro, the raw text is tried as a GUID without throwing.
				value = new Guid(stringValue);
				return true;
			}
			return Guid.TryParse(parameterValue, out value);
		}

		/// <summary>
		/// Gets value indication that value source is script.
		/// </summary>
		private bool GetIsScriptValueSource(ProcessSchemaParameterValueSource valueSource) {
			return valueSource == ProcessSchemaParameterValueSource.Script;
		}

		/// <summary>
		/// Gets value indication that value source is constant.
		/// </summary>
		private bool GetIsConstValueSource(ProcessSchemaParameterValueSource valueSource) {
			return valueSource == ProcessSchemaParameterValueSource.ConstValue;
		}

		/// <summary>
		/// Gets value that indicates whether can use stored values.
		/// </summary>
		private bool GetCanUseParameterStore() {
			// Decides whether the typed getters try the store first: never in constant-only mode,
			// always when the parameter info demands it. On reexecution it is true only when a
			// mapping moved the path away from the parameter's own path; otherwise it is true when
			// the store holds the resolved path.
			if (_readConstValues) {
				return false;
			}
			if (_mustReadFromStore) {
				return true;
			}
			return _isReexecution ? _ownParameterPath != _parameterPath : GetHasValue(_parameterPath);
		}

		private bool GetValueShouldBeReadFromParameterStore() {
			if (!GetCanUseParameterStore()) {
				return false;
			}
			if (_mustReadFromStore) {
				return true;
			}
			// Adds the stored-path check on top of GetCanUseParameterStore, which matters on
			// reexecution, where the path may have moved but has no stored value.
			return GetHasValue(_parameterPath);
		}

		private string GetParameterLocalizedStringValue() {
			// Gets the current text of the constant from the flow schema generator's parameter at
			// the resolved path, instead of the string cached by Read.
			return _valueProvider.FlowSchemaGenerator.GetProcessSchemaParameter(_parameterPath).SourceValue.Value;
		}

		private bool SkipGetLocalizedStringValue() {
			// Only constant sources in store-backed mode take their text from the flow schema
			// generator.
			return _readConstValues || !(_source == ProcessSchemaParameterValueSource.ConstValue);
		}

		private bool TryGetLocalizedStringValue(out string value) {
			if (SkipGetLocalizedStringValue()) {
				value = null;
				return false;
			}
			value = GetParameterLocalizedStringValue();
			return true;
		}

		private bool TryGetLocalizedStringValue(Type type, out object value) {
			value = null;
			if (SkipGetLocalizedStringValue()) {
				return false;
			}
			// Only string and LocalizableString requests are served here; other types return false
			// and are parsed from the cached string.
			if (type == typeof(string)) {
				value = GetParameterLocalizedStringValue();
				return true;
			}
			if (type == typeof(LocalizableString)) {
				string stringValue = GetParameterLocalizedStringValue();
				value = new LocalizableString(stringValue);
				return true;
			}
			return false;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Disposes reader.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Repeat calls do nothing; the flag set at the end makes the Enumerator property throw
			// afterwards.
			if (_isDisposed) {
				return;
			}
			if (disposing) {
				_schemaElementParameters = null;
				_processParameters = null;
				_enumerator = null;
			}
			_isDisposed = true;
		}

		#endregion

		#region Methods: internal

		internal string Read(string schemaParameterName) {
			// Matches by name; an unmatched name gives null, which the overload below checks.
			ProcessSchemaParameter schemaParameter = _schemaElementParameters.Find(parameter => {
				return parameter.Name == schemaParameterName;
			});
			return Read(schemaParameter);
		}

		internal string Read(ProcessSchemaParameter schemaParameter) {
			ValidateUtilities.CheckArgumentNull(schemaParameter, "schemaParameter");
			// Resets all per-parameter state so nothing carries over from the previous parameter.
			_isNullOrEmpty = false;
			_defValue = null;
			_currentName = schemaParameter.Name;
			_currentStringValue = schemaParameter.SourceValue.Value;
			_mustReadFromStore = false;
			DataValueType schemaValueType = schemaParameter.DataValueType;
			_source = schemaParameter.SourceValue.Source;

			ProcessParameterInfo foundedProcessParameter = FindProcessParameter(schemaParameter);
			if (foundedProcessParameter != null) {
				// A stored parameter replaces the schema's raw value and source with its initial
				// ones, while _parameterPath already points at the end of any mapping chain.
				_currentStringValue = foundedProcessParameter.InitialValue;
				_source = foundedProcessParameter.InitialSource;
				_mustReadFromStore = foundedProcessParameter.MustReadFromParameterStore;
			}
			// No source or an empty raw string marks the parameter empty, and the default of the
			// schema type becomes CurrentValue. For example, an int parameter with an empty value
			// gets 0.
			if (_source == ProcessSchemaParameterValueSource.None || _currentStringValue.IsNullOrEmpty()) {
				_isNullOrEmpty = true;
				Type valueType = schemaValueType.ValueType;
				_defValue = ReflectionUtilities.GetDefValue(valueType);
				return _currentName;
			}
			// Script expressions are kept as text and evaluated only when a typed getter is
			// called.
			if (GetIsScriptValueSource(_source)) {
				return _currentName;
			}
			string lookupValue;
			// For lookup types a macro value is reduced to its inner group-2 text so later GUID
			// parsing sees a bare identifier.
			if (schemaValueType.IsLookup && TryParseLookupValue(_currentStringValue, out lookupValue)) {
				_currentStringValue = lookupValue;
			}
			return _currentName;
		}

		#endregion

		#region Methods: Public

		public override string Read() {
			// Returns null once the parameters are used up; otherwise it returns the parameter
			// name.
			if (!Enumerator.MoveNext()) {
				return null;
			}
			ProcessSchemaParameter schemaParameter = Enumerator.Current;
			return Read(schemaParameter);
		}

		public override string ReadInto() {
			// Always returns this fixed name, and ReadOut an empty string; neither moves the
			// enumerator.
			return "ProcessSchemaParameterCollection";
		}

		public override string ReadOut() {
			return string.Empty;
		}

		public override string GetStringValue() {
			string result;
			// Every typed getter checks in the same order: stored value, empty default, script
			// evaluation, then parsing the cached string.
			if (GetCanUseParameterStore() && _parameterStore.TryGetParameterValue(_processUId, _parameterPath, out result)) {
				return result;
			}
			if (_isNullOrEmpty) {
				return string.Empty;
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<string>(_currentStringValue);
			}
			if (TryGetLocalizedStringValue(out result)) {
				return result;
			}
			// Surrounding double quotes are removed from both ends of the raw constant.
			return _currentStringValue.Trim('\"');
		}

		public override Guid GetGuidValue() {
			Guid result;
			if (GetCanUseParameterStore() && _parameterStore.TryGetParameterValue(_processUId, _parameterPath, out result)) {
				return result;
			}
			if (_isNullOrEmpty) {
				return Guid.Empty;
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<Guid>(_currentStringValue);
			}
			// Throws a FormatException if the cached string is not a GUID.
			return new Guid(_currentStringValue);
		}

		public override int GetIntValue() {
			int result;
			if (GetCanUseParameterStore() && _parameterStore.TryGetParameterValue(_processUId, _parameterPath, out result)) {
				return result;
			}
			if (_isNullOrEmpty) {
				return 0;
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<int>(_currentStringValue);
			}
			// int.Parse and double.Parse use the current culture and throw on text that is not a
			// number.
			return int.Parse(_currentStringValue);
		}

		public override double GetDoubleValue() {
			double result;
			if (GetCanUseParameterStore() && _parameterStore.TryGetParameterValue(_processUId, _parameterPath, out result)) {
				return result;
			}
			if (_isNullOrEmpty) {
				return 0;
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<double>(_currentStringValue);
			}
			return double.Parse(_currentStringValue);
		}

		public override DateTime GetDateTimeValue() {
			DateTime result;
			if (GetCanUseParameterStore() && _parameterStore.TryGetParameterValue(_processUId, _parameterPath, out result)) {
				return result;
			}
			if (_isNullOrEmpty) {
				return DateTime.MinValue;
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<DateTime>(_currentStringValue);
			}
			string stringValue;
			// A date or date-time macro is replaced by its inner text, and the cached string is
			// rewritten, before parsing.
			if (TryParseDateValue(_currentStringValue, out stringValue)
				|| TryParseDateTimeValue(_currentStringValue, out stringValue)) {
				_currentStringValue = stringValue;
			}
			// The parsed value is marked as local time whatever the text held.
			return DateTime.SpecifyKind(DateTime.Parse(_currentStringValue), DateTimeKind.Local);
		}

		public override bool GetBoolValue() {
			bool result;
			if (GetCanUseParameterStore() && _parameterStore.TryGetParameterValue(_processUId, _parameterPath, out result)) {
				return result;
			}
			if (_isNullOrEmpty) {
				return false;
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<bool>(_currentStringValue);
			}
			return bool.Parse(_currentStringValue);
		}

		public override object GetValue(Type valueType) {
			// The object-returning getters check the path snapshot and then read with
			// FindParameterValue, instead of calling TryGetParameterValue.
			if (GetCanUseParameterStore() && GetHasValue(_parameterPath)) {
				return _parameterStore.FindParameterValue(_processUId, _parameterPath);
			}
			if (_isNullOrEmpty) {
				return _defValue;
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression(_currentStringValue, valueType);
			}
			object result;
			if (TryGetLocalizedStringValue(valueType, out result)) {
				return result;
			}
			string stringValue;
			// A time macro rewrites the current value, which is then converted to the requested type.
			if (TryParseTimeValue(_currentStringValue, out stringValue)) {
				_currentStringValue = stringValue;
				// ValueAsType converts the inner time text to the requested type.
				return _currentStringValue.ValueAsType(valueType);
			}
			return _currentStringValue.ValueAsType(valueType);
		}

		public override TValue GetValue<TValue>() {
			if (GetCanUseParameterStore() && GetHasValue(_parameterPath)) {
				return (TValue)_parameterStore.FindParameterValue(_processUId, _parameterPath);
			}
			var type = typeof(TValue);
			// Entity and mapping requests are served before the empty check, so they still work
			// for parameters with no value; both use the enumerator's current parameter.
			if (type == typeof(Entity)) {
				return (TValue)_valueProvider.CreateEntity(Enumerator.Current.ReferenceSchemaUId);
			}
			if (type == typeof(EntityColumnMappingValues)) {
				return (TValue)ConvertToEntityColumnMappingValues();
			}
			if (_isNullOrEmpty) {
				object nullValue = null;
				return nullValue.ValueAsType<TValue>(); // for checking data type value 
			}
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<TValue>(_currentStringValue);
			}
			object result;
			if (TryGetLocalizedStringValue(type, out result)) {
				return (TValue)result;
			}
			if (type == typeof(DateTime)) {
				// Delegates to GetDateTimeValue for macro removal and local-kind marking; its own
				// store check fails again because the one above already failed.
				result = GetDateTimeValue();
				return (TValue)result;
			}
			string stringValue;
			if (type == typeof(TimeSpan) && TryParseTimeValue(_currentStringValue, out stringValue)) {
				// Time macros become a TimeSpan directly; any other text falls through to
				// ValueAsType.
				result = TimeSpan.Parse(stringValue);
				return (TValue)result;
			}
			return _currentStringValue.ValueAsType<TValue>();
		}

		public override LocalizableString GetLocalizableStringValue() {
			LocalizableString result;
			if (GetCanUseParameterStore() && _parameterStore.TryGetParameterValue(_processUId, _parameterPath, out result)) {
				return result;
			}
			// Unlike the other getters there is no empty check, so an empty parameter gives a
			// LocalizableString of its empty or null raw text.
			if (GetIsScriptValueSource(_source)) {
				return _valueProvider.EvalExpression<LocalizableString>(_currentStringValue);
			}
			string stringValue;
			if (TryGetLocalizedStringValue(out stringValue)) {
				return new LocalizableString(stringValue);
			}
			return new LocalizableString(_currentStringValue);
		}

		public override void Close() {
			Dispose(true);
		}

		public override bool HasValue() {
			// A constant source with an empty string still reports true here, because only a None
			// source counts as having no value.
			return GetValueShouldBeReadFromParameterStore() || _source != ProcessSchemaParameterValueSource.None;
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Is value null or empty.
		/// </summary>
		private bool _isNullOrEmpty;

		/// <summary>
		/// Indication that reader disposed.
		/// </summary>
		private bool _isDisposed;

		/// <summary>
		/// Reader default value.
		/// </summary>
		private object _defValue;

		/// <summary>
		/// Current string value.
		/// </summary>
		private string _currentStringValue;

		/// <summary>
		/// Parameter path.
		/// </summary>
		private string _parameterPath;

		/// <summary>
		/// Own parameter path.
		/// </summary>
		private string _ownParameterPath;

		/// <summary>
		/// Must read from store.
		/// </summary>
		private bool _mustReadFromStore;

		/// <summary>
		/// Value source type.
		/// </summary>
		private ProcessSchemaParameterValueSource _source;

		/// <summary>
		/// Parameters collection.
		/// </summary>
		private IEnumerable<ProcessSchemaParameter> _schemaElementParameters;

		/// <summary>
		/// Collection enumerator.
		/// </summary>
		private IEnumerator<ProcessSchemaParameter> _enumerator;

		/// <summary>
		/// Is process parameters initialized.
		/// </summary>
		private bool _isProcessParametersInitialized;

		/// <summary>
		/// Process parameters info.
		/// </summary>
		private Dictionary<string, ProcessParameterInfo> _processParameters;
		#endregion

		#region Fields: Private

		/// <summary>
		/// Process parameters store.
		/// </summary>
		private readonly IProcessParameterStore _parameterStore;

		/// <summary>
		/// Name of read parameter.
		/// </summary>
		private string _currentName;

		#endregion
	}
}
