/*
 * Builds the parameter mappings a flow schema needs from a process schema and reports generation
 * failures as a validation result. GenerateProcessParameterMappings walks each parameterized
 * element, then the process's own parameters, and parses their values for parameter references.
 * Each reference becomes a ProcessParameterInfo keyed by its map path, and entity-column sub-paths
 * become derived entries. The shared fields MapPathes, SubParameterMetaPathes,
 * ExtraProcessParameters and the element cache keep growing across calls, so references from
 * earlier elements are resolved again by later calls and extra parameters are merged last. The
 * same namespace holds a validator that runs rules in order and can stop early, and a synchronizer
 * base that deletes and inserts per-element rows keyed by process UId.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Common;
	using global::Common.Logging;
	using Core.Entities;

	/// <summary>
	/// The protected collections below are filled during generation and never cleared in this
	/// class, so repeated calls on one instance also see entries left by earlier calls.
	/// </summary>
	public abstract class BaseFlowSchemaGenerator<T> : IFlowSchemaGenerator where T : BaseProcessSchema
	{
		#region Constants

		private const string ResourceManagerName = "Norlelia.Core";
		/// <summary>
		/// One of the characters stripped by _charsToTrim, so a macro padded with zero-width spaces
		/// still compares equal to its bare text.
		/// </summary>
		public const char ZeroWidthSpaceCharacter = '\u200B';
		public const string ActivityResultParameterName = "ActivityResult";
		public const string ResultParameterParameterName = "ResultParameter";
		public const string ResultDecisionsParameterName = "ResultDecisions";
		public const string PressedButtonCodeParameterName = "PressedButtonCode";

		/// <summary>
		/// Collects the parts of one dotted meta path; the empty-string defaults let
		/// TryGetParameterMapPath treat a missing part as absent through IsNullOrEmpty.
		/// </summary>
		private class MatchedData
		{
			internal MatchedData()
			{
				ParameterProperty = string.Empty;
				ElementProperty = string.Empty;
				SubParameterMetaPath = string.Empty;
			}

			internal string ParameterProperty { get; set; }

			internal string ElementProperty { get; set; }

			internal string SubParameterMetaPath { get; set; }
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Stripped from macro item values in FillMatchedData and from a whole parameter value in
		/// GetIsProcessParameterBinding before comparison.
		/// </summary>
		private static readonly char[] _charsToTrim = new[] { '{', '}', ZeroWidthSpaceCharacter, ' ' };

		#endregion

		#region Fields: Protected

		protected static readonly ILog Log = LogManager.GetLogger("Process");

		/// <summary>
		/// Copies the shared converter list, so changes made through this instance's list leave the
		/// shared list untouched.
		/// </summary>
		protected readonly List<ExpressionConverter> BaseExpressionConvertors =
			new List<ExpressionConverter>(FlowSchemaGeneratorUtilities.ExpressionConvertors);

		/// <summary>
		/// Map path to the set of EntityColumn meta paths referenced under it;
		/// UpdateSubParameterMetaPathValues turns each one into a derived entry.
		/// </summary>
		protected readonly Dictionary<string, HashSet<string>> SubParameterMetaPathes =
			new Dictionary<string, HashSet<string>>();

		/// <summary>
		/// Entries built from script values inside entity column mapping collections; they are
		/// merged into the result only at the end of GenerateProcessParameterMappings.
		/// </summary>
		protected readonly Dictionary<string, ProcessParameterInfo> ExtraProcessParameters =
			new Dictionary<string, ProcessParameterInfo>();

		/// <summary>
		/// Every map path referenced by const or script parameter values seen so far; each
		/// FillProcessParameterMappings pass resolves the whole set into entries.
		/// </summary>
		protected readonly HashSet<string> MapPathes = new HashSet<string>();

		/// <summary>
		/// Регулярное выражение для поиска параметров и их путей в строке.
		/// </summary>
		protected readonly Regex RegexParameterValue = new Regex("(?:\\[Element:\\{[\\w\\d-]{36}\\}\\]\\.)*?\\[Parameter:\\{[\\w\\d-]{36}\\}\\]");

		/// <summary>
		/// Регулярное выражение для поиска параметров EntityColumn и их путей в строке.
		/// </summary>
		protected readonly Regex RegexEntityColumnParameterValue = new Regex("(?:\\[Element:\\{[\\w\\d-]{36}\\}\\]\\.)*?\\[Parameter:\\{([\\w\\d-]{36})\\}\\](\\.\\[EntityColumn:\\{([\\w\\d-]{36})\\}\\])*");

		/// <summary>
		/// Cache from element UId to element meta info, filled during generation and by lazy
		/// lookups so repeated parameter searches skip the element collection.
		/// </summary>
		protected readonly Dictionary<Guid, IProcessElementMetaInfo> ParametrizedSchemaElements = new Dictionary<Guid, IProcessElementMetaInfo>();

		#endregion

		#region Constructors: Protected

		protected BaseFlowSchemaGenerator(T schema)
		{
			// The schema is required because every lookup and entry depends on it.
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			Schema = schema;
		}

		#endregion

		#region Properties: Protected

		protected T Schema {
			get;
			set;
		}

		#endregion

		#region Properties: Public

		public IReadOnlyList<ExpressionConverter> ExpressionConvertors {
			get {
				return BaseExpressionConvertors;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns true for elements to skip. Sequence flows are always skipped, the three listed
		/// BPMN names are always kept, and any other element is kept only if it implements
		/// IProcessParametersMetaInfo.
		/// </summary>
		private static bool GetIsNotParameterizedElement(BaseProcessSchemaElement schemaFlowElement) {
			if (schemaFlowElement.IsSequenceFlow) {
				return true;
			}
			var bpmnName = schemaFlowElement.BpmnElementName;
			if (bpmnName == "UT" ||
				bpmnName == "FT" ||
				bpmnName == "SP") {
				return false;
			}
			return !(schemaFlowElement is IProcessParametersMetaInfo);
		}

		/// <summary>
		/// Appends a dot so that keys read as "elementUId.parameterUId"; prefixes can be chained
		/// for deeper keys.
		/// </summary>
		private static string GetKeyPrefix(Guid uId) {
			return uId.ToString() + '.';
		}

		/// <summary>
		/// Assigns each recognised segment to one field by its property name; a later segment with
		/// the same name overwrites an earlier one. A PropertyValue segment of Caption maps to the
		/// process caption parameter, and other names are ignored.
		/// </summary>
		private static void FillMatchedData(MatchedData matchedData, Match propertyMatch) {
			var propertyName = propertyMatch.Groups["PropertyName"].Value;
			var propertyValue = propertyMatch.Groups["Item"].Value;
			propertyValue = propertyValue.Trim(_charsToTrim);
			if (propertyName == "Element") {
				matchedData.ElementProperty = propertyValue;
			} else if (propertyName == "Parameter") {
				matchedData.ParameterProperty = propertyValue;
			} else if (propertyName == "EntityColumn") {
				matchedData.SubParameterMetaPath = propertyValue;
			} else if (propertyName == "PropertyValue") {
				if (propertyValue == "Caption") {
					matchedData.ParameterProperty = BaseProcessSchema.CaptionParameterUId.ToString();
				}
			}
		}

		/// <summary>
		/// Paths whose parameter can't be resolved are skipped. An existing entry for a path is
		/// reused rather than replaced, so running this once per element leaves one entry per path
		/// while still adding any new sub-paths.
		/// </summary>
		private void FillProcessParameterMappings(Dictionary<string, ProcessParameterInfo> processParameters,
				HashSet<string> mapPathes) {
			foreach (var mapPath in mapPathes) {
				var schemaParameter = FindSchemaParameter(mapPath);
				if (schemaParameter == null) {
					continue;
				}
				if (!processParameters.TryGetValue(mapPath, out var processParameter)) {
					processParameter = CreateProcessParameterInfo(schemaParameter);
					processParameters.Add(mapPath, processParameter);
				}
				UpdateSubParameterMetaPathValues(processParameter, mapPath, processParameters, schemaParameter);
			}
		}

		/// <summary>
		/// An empty UId selects the process-level parameters. Otherwise it checks the cache, then
		/// searches the schema elements and caches any hit; it returns null when the element is
		/// missing or isn't meta info.
		/// </summary>
		private ProcessSchemaParameterCollection FindSchemaParameters(Guid schemaElementUId) {
			if (GuidUtilities.IsEmpty(schemaElementUId)) {
				return Schema.ForceGetParameters();
			}
			IProcessElementMetaInfo schemaElement;
			if (ParametrizedSchemaElements.TryGetValue(schemaElementUId, out schemaElement)) {
				return schemaElement.ForceGetParameters();
			}
			schemaElement = Schema.BaseElements.FindByUId(schemaElementUId) as IProcessElementMetaInfo;
			if (schemaElement == null) {
				return null;
			}
			ParametrizedSchemaElements[schemaElementUId] = schemaElement;
			return schemaElement.ForceGetParameters();
		}

		/// <summary>
		/// Returns null when the element isn't found or has no parameters, so callers can skip the
		/// reference instead of failing.
		/// </summary>
		private ProcessSchemaParameter FindSchemaParameter(ProcessParameterMapInfo parameterMapInfo) {
			var schemaElementUId = parameterMapInfo.SchemaElementUId;
			var schemaParameters = FindSchemaParameters(schemaElementUId);
			if (schemaParameters.IsNullOrEmpty()) {
				return null;
			}
			var parameterUId = parameterMapInfo.ParameterUId;
			var schemaParameter = schemaParameters.FindByUId(parameterUId);
			return schemaParameter;
		}

		private ProcessSchemaParameter FindSchemaParameter(string parameterMapPath) {
			var parameterMapInfo = FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(parameterMapPath);
			return FindSchemaParameter(parameterMapInfo);
		}

		/// <summary>
		/// Adds one derived entry per EntityColumn meta path recorded for mapPath, keyed by the
		/// combined path. Sub-paths already stored as values in SubParameterMetaPathSet are
		/// skipped; this matters because Dictionary.Add throws on an existing key and this runs for
		/// the same path on every pass.
		/// </summary>
		private void UpdateSubParameterMetaPathValues(ProcessParameterInfo processParameter, string mapPath,
				Dictionary<string, ProcessParameterInfo> processParameters, ProcessSchemaParameter schemaParameter) {
			if (!SubParameterMetaPathes.TryGetValue(mapPath, out var subParameterMetaPathes)) {
				return;
			}
			if (processParameter.SubParameterMetaPathSet == null) {
				processParameter.SubParameterMetaPathSet = new Dictionary<string, string>();
			}
			foreach (var subParameterMetaPath in subParameterMetaPathes) {
				if (subParameterMetaPath.IsNullOrEmpty() || processParameter.SubParameterMetaPathSet.ContainsValue(subParameterMetaPath)) {
					continue;
				}
				// The column is resolved against the entity schema that the parameter references,
				// by UId or by name.
				var entitySchema = GeneratorUtilities.FindEntitySchemaByUIdOrName(Schema.PackageUId, schemaParameter.ReferenceSchemaUId, schemaParameter.ReferenceSchemaName, Schema.SystemUserConnection);
				var entitySchemaColumn = entitySchema.GetSchemaColumnByMetaPath(subParameterMetaPath);
				var entitySchemaColumnName = entitySchemaColumn.ColumnValueName;
				processParameter.SubParameterMetaPathSet.Add(entitySchemaColumnName, subParameterMetaPath);
				var parameterMapInfo = FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(mapPath);
				// Process-level parameters have an empty element UId, so their derived names carry
				// no owner element name.
				var ownerSchemaElementName = parameterMapInfo.SchemaElementUId.IsEmpty()
					? string.Empty
					: GetParametrizedProcessSchemaElement(parameterMapInfo.SchemaElementUId).Name;
				var subProcessParameter = new ProcessParameterInfo {
					Name = ownerSchemaElementName + schemaParameter.Name + entitySchemaColumnName,
					Source = ProcessSchemaParameterValueSource.None,
					DataValueTypeUId = entitySchemaColumn.DataValueTypeUId
				};
				var subProcessParameterKey = FlowSchemaGeneratorUtilities.GetProcessParameterPath(mapPath, subParameterMetaPath);
				processParameters.Add(subProcessParameterKey, subProcessParameter);
			}
		}

		/// <summary>
		/// The order of checks matters. Entity column mapping collections go to extra parameters
		/// whatever their source, const values are only scanned for references, and script values
		/// become entries. The final call resolves every map path gathered so far, including those
		/// from earlier elements.
		/// </summary>
		private void FillProcessParameterMappings(Dictionary<string, ProcessParameterInfo> parametersMapInfo,
				ProcessSchemaParameterCollection schemaParameters, Guid schemaElementUId) {
			var parameterKeyPrefix = schemaElementUId.IsEmpty() ? string.Empty : GetKeyPrefix(schemaElementUId);
			foreach (var schemaParameter in schemaParameters) {
				var parameterValue = schemaParameter.SourceValue;
				var parameterValueValue = parameterValue.Value;
				var parameterDataValueSource = parameterValue.Source;
				if (parameterDataValueSource == ProcessSchemaParameterValueSource.None) {
					continue;
				}
				if (parameterValue.DataValueTypeUId == DataValueType.EntityColumnMappingCollectionDataValueTypeUId) {
					FillEntityColumnExtraParameters(schemaElementUId, schemaParameter);
					continue;
				}
				if (parameterDataValueSource == ProcessSchemaParameterValueSource.ConstValue) {
					FillDataSourceFilterMapPathes(MapPathes, parameterValueValue);
					continue;
				}
				if (parameterDataValueSource == ProcessSchemaParameterValueSource.Script) {
					FillProcessParameterInfo(parametersMapInfo, schemaParameter, parameterKeyPrefix);
				}
			}
			FillProcessParameterMappings(parametersMapInfo, MapPathes);
		}

		/// <summary>
		/// A value that fails to deserialize is rethrown as ProcessParameterValidateException with
		/// a localized message, which TryGenerate reports without logging. Only column mappings
		/// with a script source produce synthetic parameters.
		/// </summary>
		private void FillEntityColumnExtraParameters(Guid schemaElementUId, ProcessSchemaParameter schemaParameter) {
			var parametrizedSchemaElement = GetParametrizedProcessSchemaElement(schemaElementUId);
			EntityColumnMappingCollection parameterColumnMappingCollection;
			try {
				parameterColumnMappingCollection = EntityColumnMappingCollection.DeserializeValue(schemaParameter.SourceValue);
			} catch (Exception ex) {
				var errorMessage = string.Format(new LocalizableString(ResourceManagerName,
					"FlowSchemaGenerator.Exception.InvalidParameterValueForSchemaElement"),
					parametrizedSchemaElement.Name, schemaParameter.Name, ex.Message);
				throw new ProcessParameterValidateException(errorMessage, ex);
			}
			foreach (var columnMappingItem in parameterColumnMappingCollection) {
				var columnItemValue = columnMappingItem.Value;
				var parameterSourceType = columnItemValue?.Source;
				if (parameterSourceType == null || parameterSourceType != ProcessSchemaParameterValueSource.Script) {
					continue;
				}
				var entitySchema = GeneratorUtilities.FindEntitySchemaByUIdOrName(Schema.PackageUId, columnMappingItem.SchemaUId, string.Empty, Schema.SystemUserConnection);
				var entityColumn = entitySchema.GetSchemaColumnByMetaPath(columnMappingItem.ColumnMetaPath);
				// For element "Task1", parameter "Values" and column "Name", this gives the name
				// "Task1ValuesName".
				var subParameterKey = parametrizedSchemaElement.Name + schemaParameter.Name + entityColumn.Name;
				var subProcessParameter = new ProcessSchemaParameter(Schema) {
					UId = entityColumn.UId,
					Name = subParameterKey,
					DataValueTypeUId = entityColumn.DataValueTypeUId
				};
				var subParameterValue = subProcessParameter.SourceValue;
				subParameterValue.Value = columnItemValue.Value;
				subParameterValue.Source = ProcessSchemaParameterValueSource.Script;
				// The prefix is "elementUId.parameterUId.", and the column UId serves as the
				// parameter UId, so the key becomes "elementUId.parameterUId.columnUId".
				string subParameterValueKeyPrefix = GetKeyPrefix(schemaElementUId) + GetKeyPrefix(schemaParameter.UId);
				FillProcessParameterInfo(ExtraProcessParameters, subProcessParameter, subParameterValueKeyPrefix);
			}
		}

		/// <summary>
		/// Both regexes run because the second one also captures an optional EntityColumn suffix. A
		/// reference matched by both adds the same map path twice, which the HashSet absorbs.
		/// </summary>
		private void FillDataSourceFilterMapPathes(HashSet<string> mapPathes, string sourceParameterValue) {
			if (sourceParameterValue.IsNullOrEmpty()) {
				return;
			}
			MatchCollection parameterValueMatches = RegexParameterValue.Matches(sourceParameterValue);
			MatchCollection parameterValueEntityMatches = RegexEntityColumnParameterValue.Matches(sourceParameterValue);
			FillParameterMapPathes(mapPathes, parameterValueMatches);
			FillParameterMapPathes(mapPathes, parameterValueEntityMatches);
		}

		/// <summary>
		/// When the matched text contains a section between backslash-quote pairs, only that
		/// section is parsed; otherwise the whole match is used.
		/// </summary>
		private void FillParameterMapPathes(HashSet<string> mapPathes, MatchCollection parameterValueMatches) {
			foreach (Match parameterValueMatch in parameterValueMatches) {
				var parameterMetaPath = parameterValueMatch.Groups[0].Value;
				var betweenValue = StringUtilities.Between(parameterMetaPath, @"\""", @"\""");
				if (betweenValue.IsNotNullOrEmpty()) {
					parameterMetaPath = betweenValue;
				}
				if (TryGetParameterMapPath(parameterMetaPath, out var mapInfo)) {
					var mapPath = mapInfo.MapPath;
					var subParameterMetaPath = mapInfo.SubParameterMetaPath;
					AddMapPathes(mapPathes, mapPath, SubParameterMetaPathes, subParameterMetaPath);
				}
			}
		}

		/// <summary>
		/// Turns a sequence flow's condition into a boolean script parameter that carries the
		/// flow's UId. Setting CreatedInSchemaUId to the schema makes GetIsDynamicParameter true,
		/// so an entry is made even when the condition has no macros.
		/// </summary>
		private ProcessSchemaParameter CreateExtraParameter(SequenceFlow sequenceFlow) {
			var extraParameter = new ProcessSchemaParameter(Schema) {
				UId = sequenceFlow.UId,
				Name = sequenceFlow.Name,
				DataValueTypeUId = DataValueType.BooleanDataValueTypeUId,
				CreatedInSchemaUId = Schema.UId
			};
			extraParameter.SourceValue.Value = sequenceFlow.ExpressionText;
			extraParameter.SourceValue.Source = ProcessSchemaParameterValueSource.Script;
			if (sequenceFlow.ParameterPathes == null) {
				sequenceFlow.ParameterPathes = new LinkedList<string>();
			}
			sequenceFlow.ParameterPathes.AddLast(extraParameter.UId.ToString());
			return extraParameter;
		}

		/// <summary>
		/// The entry key is keyPrefix plus the parameter UId. Nothing is stored when the value has
		/// no macros and the parameter isn't dynamic, or when any referenced parameter can't be
		/// found; in that second case, references before the failing one have already been added to
		/// MapPathes.
		/// </summary>
		private void FillProcessParameterInfo(Dictionary<string, ProcessParameterInfo> processParameters,
				ProcessSchemaParameter schemaParameter, string keyPrefix = null) {
			var parameterValue = schemaParameter.SourceValue.Value;
			var parameterMapData = GetParameterMapData(parameterValue);
			if ((parameterMapData.Count == 0) && !GetIsDynamicParameter(schemaParameter)) {
				return;
			}
			var parameterMapsInfo = new Dictionary<string, string>();
			foreach (var parameterMapInfo in parameterMapData) {
				var mappedSchemaParameter = FindSchemaParameter(parameterMapInfo);
				if (mappedSchemaParameter == null) {
					return;
				}
				var mapPath = parameterMapInfo.MapPath;
				var subParameterMetaPath = parameterMapInfo.SubParameterMetaPath;
				// References with an EntityColumn sub-path are keyed by the combined path, so two
				// columns of one parameter stay separate.
				var mapInfoKey = subParameterMetaPath.IsNotNullOrEmpty()
					? FlowSchemaGeneratorUtilities.GetProcessParameterPath(mapPath, subParameterMetaPath)
					: mapPath;
				parameterMapsInfo[mapInfoKey] = parameterMapInfo.ParameterMacros;
				AddMapPathes(MapPathes, mapPath, SubParameterMetaPathes, subParameterMetaPath);
			}
			var processParameter = CreateProcessParameterInfo(schemaParameter);
			var parameterUId = schemaParameter.UId.ToString();
			parameterUId = GetParameterMapPath(keyPrefix, parameterUId);
			processParameters[parameterUId] = processParameter;
			var isProcessParameterBinding = GetIsProcessParameterBinding(parameterMapData, parameterValue);
			// A value made of exactly one macro, apart from trimmed braces and spaces, becomes a
			// direct mapping to that path. Any other value stays a script, together with its
			// path-to-macro table.
			if (isProcessParameterBinding) {
				var firstProcessParameterInfo = parameterMapsInfo.First();
				processParameter.Value = firstProcessParameterInfo.Key;
				processParameter.Source = ProcessSchemaParameterValueSource.Mapping;
				processParameter.InitialValue = firstProcessParameterInfo.Key;
				processParameter.InitialSource = ProcessSchemaParameterValueSource.Mapping;
			} else {
				processParameter.Source = ProcessSchemaParameterValueSource.Script;
				processParameter.ProcessParameterInfoPathes = parameterMapsInfo;
			}
		}
		
		/// <summary>
		/// True for parameters this schema created itself, such as the ones CreateExtraParameter
		/// builds.
		/// </summary>
		private bool GetIsDynamicParameter(ProcessSchemaParameter parameter) {
			return parameter.CreatedInSchemaUId == Schema.UId;
		}
		#endregion

		#region Methods: Protected

		/// <summary>
		/// Always records mapPath. The sub-path is recorded only when both it and the dictionary
		/// are given, and it joins any set already stored for that path.
		/// </summary>
		protected static void AddMapPathes(HashSet<string> mapPathes, string mapPath,
				Dictionary<string, HashSet<string>> subParameterMetaPathes = null,
				string subParameterMetaPath = null) {
			mapPathes.Add(mapPath);
			if (subParameterMetaPath.IsNullOrEmpty() || subParameterMetaPathes == null) {
				return;
			}
			if (subParameterMetaPathes.TryGetValue(mapPath, out var subPathes)) {
				subPathes.Add(subParameterMetaPath);
				return;
			}
			subParameterMetaPathes.Add(mapPath, new HashSet<string> {subParameterMetaPath});
		}

		/// <summary>
		/// A null prefix concatenates as empty, so process-level and extra parameters are keyed by
		/// their bare UId.
		/// </summary>
		protected string GetParameterMapPath(string keyPrefix, string parameterUId) {
			return keyPrefix + parameterUId;
		}

		/// <summary>
		/// No key prefix is passed, so the entry is keyed by the sequence flow's UId alone.
		/// </summary>
		protected void FillExtraParameters(Dictionary<string, ProcessParameterInfo> extraProcessParameters,
				SequenceFlow sequenceFlow) {
			var extraParameter = CreateExtraParameter(sequenceFlow);
			FillProcessParameterInfo(extraProcessParameters, extraParameter);
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Splits on dots and parses each segment. Element plus parameter gives an element-scoped
		/// map info, a parameter alone gives a process-level one, and anything else returns false
		/// with null. The EntityColumn part, possibly empty, is attached as the sub-path.
		/// </summary>
		internal static bool TryGetParameterMapPath(string parameterMetaPath, out ProcessParameterMapInfo mapPathInfo) {
			var matchedData = new MatchedData();
			var propertyPathes = parameterMetaPath.Split('.');
			var propertyNameParser = GeneratorUtilities.GetRegexPropertyNameParser();
			foreach (var propertyPath in propertyPathes) {
				var propertyMatch = propertyNameParser.Match(propertyPath);
				if (propertyMatch.Success) {
					FillMatchedData(matchedData, propertyMatch);
				}
			}
			if (!string.IsNullOrEmpty(matchedData.ElementProperty)) {
				mapPathInfo = new ProcessParameterMapInfo(matchedData.ElementProperty, matchedData.ParameterProperty);
			} else if (!string.IsNullOrEmpty(matchedData.ParameterProperty)) {
				mapPathInfo = new ProcessParameterMapInfo(matchedData.ParameterProperty);
			} else {
				mapPathInfo = null;
				return false;
			}
			mapPathInfo.SubParameterMetaPath = matchedData.SubParameterMetaPath;
			return true;
		}

		/// <summary>
		/// Value and source are copied into both the current and the initial fields;
		/// MustReadFromParameterStore follows IsCopyValue.
		/// </summary>
		internal static ProcessParameterInfo CreateProcessParameterInfo(ProcessSchemaParameter schemaParameter) {
			var parameterValue = schemaParameter.SourceValue;
			var processParameter = new ProcessParameterInfo {
				Name = schemaParameter.Name,
				Source = parameterValue.Source,
				Value = parameterValue.Value,
				DataValueTypeUId = schemaParameter.DataValueTypeUId,
				MustReadFromParameterStore = schemaParameter.IsCopyValue,
				InitialValue = parameterValue.Value,
				InitialSource = parameterValue.Source
			};
			return processParameter;
		}

		/// <summary>
		/// Matches whose group count isn't two are ignored, as are unparseable inner paths.
		/// Repeating the same macro text for the same map path adds it only once, and
		/// first-appearance order is kept.
		/// </summary>
		internal static LinkedList<ProcessParameterMapInfo> GetParameterMapData(string schemaParameterValue) {
			var parameterMapData = new LinkedList<ProcessParameterMapInfo>();
			var processProgressParameters = new Dictionary<string, HashSet<string>>();
			var parameterMatches = GeneratorUtilities.GetRegexParameterMacros().Matches(schemaParameterValue);
			foreach (Match parameterMatch in parameterMatches) {
				if (parameterMatch.Groups.Count != 2) {
					continue;
				}
				schemaParameterValue = parameterMatch.Groups[1].Value;
				if (!TryGetParameterMapPath(schemaParameterValue, out var parameterMapInfo)) {
					continue;
				}
				parameterMapInfo.ParameterMacros = parameterMatch.Value;
				if (!processProgressParameters.TryGetValue(parameterMapInfo.MapPath, out var parameterMacros)) {
					parameterMacros = new HashSet<string>();
					processProgressParameters[parameterMapInfo.MapPath] = parameterMacros;
				}
				if (parameterMacros.Add(parameterMapInfo.ParameterMacros)) {
					parameterMapData.AddLast(parameterMapInfo);
				}
			}
			return parameterMapData;
		}

		/// <summary>
		/// True only with exactly one distinct reference whose macro text equals the entire trimmed
		/// value.
		/// </summary>
		internal static bool GetIsProcessParameterBinding(LinkedList<ProcessParameterMapInfo> parameterMapData,
				string parameterValue) {
			if (parameterMapData.Count != 1) {
				return false;
			}
			var parameterMacros = parameterValue.Trim(_charsToTrim);
			var parameterMapInfo = parameterMapData.First.Value;
			var isProcessParameterBinding = parameterMacros == parameterMapInfo.ParameterMacros;
			return isProcessParameterBinding;
		}

		/// <summary>
		/// Elements are processed before the process-level parameters, and extra parameters are
		/// merged last. Each element is cached before its parameters are filled, so lookups during
		/// filling hit the cache.
		/// </summary>
		internal virtual Dictionary<string, ProcessParameterInfo> GenerateProcessParameterMappings() {
			var parameterMappings = new Dictionary<string, ProcessParameterInfo>();
			foreach (var schemaElement in Schema.BaseElements) {
				if (GetIsNotParameterizedElement(schemaElement)) {
					continue;
				}
				var schemaFlowElement = (IProcessElementMetaInfo)schemaElement;
				ProcessSchemaParameterCollection schemaParameters = schemaFlowElement.ForceGetParameters();
				ParametrizedSchemaElements[schemaElement.UId] = schemaFlowElement;
				FillProcessParameterMappings(parameterMappings, schemaParameters, schemaElement.UId);
			}
			ProcessSchemaParameterCollection processSchemaParameters = Schema.ForceGetParameters();
			FillProcessParameterMappings(parameterMappings, processSchemaParameters, Guid.Empty);
			parameterMappings.AddRange(ExtraProcessParameters);
			return parameterMappings;
		}

		/// <summary>
		/// On a cache miss it looks the element up and caches the result of the cast.
		/// </summary>
		public virtual IProcessElementMetaInfo GetParametrizedProcessSchemaElement(Guid schemaElementUId) {
			if (!ParametrizedSchemaElements.TryGetValue(schemaElementUId, out var schemaElement)) {
				schemaElement = Schema.BaseElements.GetByUId(schemaElementUId) as IProcessElementMetaInfo;
				ParametrizedSchemaElements.Add(schemaElementUId, schemaElement);
			}
			return schemaElement;
		}

		/// <summary>
		/// Returns a copy of the cached elements, so later caching doesn't change the returned
		/// list.
		/// </summary>
		public IReadOnlyList<IProcessElementMetaInfo> GetParametrizedSchemaElements() {
			return ParametrizedSchemaElements.Values.ToList();
		}

		/// <summary>
		/// Produces "ElementName.ParameterName", or just the parameter name at process level. When
		/// it returns false, itemName may still hold the element name.
		/// </summary>
		public virtual bool TryGetProcessItemName(string parameterMapPath, out string itemName) {
			var parameterMapInfo = FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(parameterMapPath);
			var schemaElementUId = parameterMapInfo.SchemaElementUId;
			itemName = null;
			ProcessSchemaParameterCollection parameters = null;
			if (schemaElementUId.IsNotEmpty()) {
				var schemaElement = GetParametrizedProcessSchemaElement(schemaElementUId);
				itemName = schemaElement.Name;
				parameters = schemaElement.ForceGetParameters();
			} else {
				parameters = Schema.ForceGetParameters();
			}
			var schemaParameter = parameters.FindByUId(parameterMapInfo.ParameterUId);
			if (schemaParameter == null) {
				return false;
			}
			itemName = itemName.IsNullOrEmpty()
				? schemaParameter.Name
				: string.Join('.'.ToString(), itemName, schemaParameter.Name);
			return true;
		}

		public virtual ProcessSchemaParameter FindProcessSchemaParameter(ProcessParameterMapInfo parameterMapInfo) {
			// Fails early when no map info is given; an empty element UId selects the
			// process-level parameters.
			ValidateUtilities.CheckArgumentNull(parameterMapInfo, "parameterMapInfo");
			var schemaElementUId = parameterMapInfo.SchemaElementUId;
			var parameterUId = parameterMapInfo.ParameterUId;
			var schemaParameters = schemaElementUId.IsEmpty()
				? Schema.ForceGetParameters()
				: GetParametrizedProcessSchemaElement(schemaElementUId)
					.ForceGetParameters();
			ProcessSchemaParameter schemaParameter = schemaParameters.FindByUId(parameterUId);
			return schemaParameter;
		}

		/// <summary>
		/// When the parameter isn't found, throws ItemNotFoundException whose path includes the
		/// element UId only when one is set.
		/// </summary>
		public ProcessSchemaParameter GetProcessSchemaParameter(ProcessParameterMapInfo parameterMapInfo) {
			var schemaParameter = FindProcessSchemaParameter(parameterMapInfo);
			if (schemaParameter != null) {
				return schemaParameter;
			}
			var schemaElementUId = parameterMapInfo.SchemaElementUId;
			var wasNotFoundPath = schemaElementUId.IsNotEmpty()
				? FlowSchemaGeneratorUtilities.GetProcessParameterPath(schemaElementUId, parameterMapInfo.ParameterUId)
				: FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameterMapInfo.ParameterUId);
			var exception = new ItemNotFoundException(new LocalizableString(
				ResourceManagerName, "MetaItemCollection.Exception.ItemNotFoundBy.UId"), wasNotFoundPath);
			throw exception;
		}

		public ProcessSchemaParameter GetProcessSchemaParameter(string parameterMapPath) {
			var parameterMapInfo = FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(parameterMapPath);
			return GetProcessSchemaParameter(parameterMapInfo);
		}
		#endregion

		#region Methods: Public

		public abstract FlowSchema Generate();

		/// <summary>
		/// The result always carries a validation result with an empty list. Validate exceptions
		/// keep their own message; any other exception gets a localized message and is logged.
		/// HasErrors is set only on failure.
		/// </summary>
		public bool TryGenerate(out FlowSchemaGeneratorResult generatorResult) {
			generatorResult = new FlowSchemaGeneratorResult();
			var processValidationResult = new ProcessValidationResult { Results = new LinkedList<IProcessValidationResult>() };
			generatorResult.ProcessValidationResult = processValidationResult;
			try {
				generatorResult.FlowSchema = Generate();
				return true;
			} catch (ProcessParameterValidateException ex) {
				processValidationResult.Message = ex.Message;
			} catch (Exception e) {
				processValidationResult.Message = string.Format(
					new LocalizableString(ResourceManagerName, "FlowSchemaGenerator.Exception.UnhandledError"), e.Message);
				Log.Error(processValidationResult.Message, e);
			}
			processValidationResult.HasErrors = true;
			return false;
		}

		/// <summary>
		/// Returns false with a null type when the element is missing or isn't meta info.
		/// </summary>
		public bool TryGetResultParameterValueType(Guid schemaElementUId, out Type type) {
			var schemaElement = Schema.BaseElements.FindByUId(schemaElementUId) as IProcessElementMetaInfo;
			if (schemaElement != null) {
				return FlowSchemaGeneratorUtilities.TryGetResultParameterValueType(schemaElement, this, out type);
			}
			type = null;
			return false;
		}

		#endregion
	}

	/// <summary>
	/// Runs validation rules in order and folds their results into one interpretable-mode result.
	/// </summary>
	internal class BaseInterpretationValidator<TProcessSchema> : IInterpretationValidator<TProcessSchema>
		where TProcessSchema : BaseProcessSchema
	{
		private readonly UserConnection _userConnection;

		#region Constructors: Public

		public BaseInterpretationValidator(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Protected

		protected UserConnection UserConnection => _userConnection;

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns an empty list here, so unless a derived class adds rules, Validate finds no
		/// errors.
		/// </summary>
		protected virtual List<IProcessSchemaValidationRule> GetDefaultValidationRules(
				TProcessSchema processSchema) {
			return new List<IProcessSchemaValidationRule>();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Null results, and results with neither entries nor a message, are skipped and not
		/// recorded. An error sets HasErrors, and each later error replaces the message. Unless
		/// checkAllRules is set, the loop stops after the first recorded result that has errors or
		/// isn't interpretable.
		/// </summary>
		internal ProcessValidationResult Validate(TProcessSchema processSchema,
				List<IProcessSchemaValidationRule> validationRules, bool checkAllRules = false) {
			ValidateUtilities.CheckArgumentNull(processSchema, "processSchema");
			ValidateUtilities.CheckArgumentNull(validationRules, "validationRules");
			var processValidationResults = new LinkedList<IProcessValidationResult>();
			var totalValidationResult = new ProcessValidationResult {
				ExecutionMode = ExecutionMode.Interpretable,
				Results = processValidationResults
			};
			foreach (var validationRule in validationRules) {
				var validationResult = validationRule.Validate();
				if (validationResult == null) {
					continue;
				}
				if (validationResult.Results.Count == 0 && string.IsNullOrEmpty(validationResult.Message)) {
					continue;
				}
				if (validationResult.HasErrors) {
					totalValidationResult.HasErrors = true;
					totalValidationResult.Message = validationResult.Message;
				}
				processValidationResults.AddLast(validationResult);
				if (checkAllRules) {
					continue;
				}
				if (!validationResult.IsInterpretable) {
					break;
				}
				if (validationResult.HasErrors) {
					break;
				}
			}
			return totalValidationResult;
		}

		/// <summary>
		/// Validates with the default rules built for this schema.
		/// </summary>
		public ProcessValidationResult Validate(TProcessSchema processSchema, bool checkAllRules) {
			var validationRules = GetDefaultValidationRules(processSchema);
			return Validate(processSchema, validationRules, checkAllRules);
		}

		/// <summary>
		/// Stops at the first blocking result.
		/// </summary>
		public ProcessValidationResult Validate(TProcessSchema processSchema) {
			return Validate(processSchema, false);
		}
		#endregion
	}

	/// <summary>
	/// Keeps per-process rows in the table named by EntitySchemaName, which each derived class
	/// supplies along with its SaveData and RemoveData.
	/// </summary>
	internal abstract class BaseProcessMetaDataSynchronizer : IProcessMetaDataSynchronizer
	{
		protected BaseProcessMetaDataSynchronizer(Core.DB.IQueryExecutor queryExecutor) {
			QueryExecutor = queryExecutor;
		}

		protected Core.DB.IQueryExecutor QueryExecutor { get; }

		protected abstract string EntitySchemaName { get; }

		/// <summary>
		/// Uses the parent UId unless it is empty or equals the default schema UId. For example,
		/// with parent P, where P is not the default schema, the result is P; with the default
		/// schema as parent, the result is uId.
		/// </summary>
		protected Guid GetParentOrProcessUId(Guid uId, Guid parentUId, Guid defaultSchemaUId) {
			if (!GuidUtilities.IsEmpty(parentUId) && !parentUId.Equals(defaultSchemaUId)) {
				return parentUId;
			}
			return uId;
		}

		/// <summary>
		/// Bundles the schema manager, default schema UId, parent-or-own UId and process UId for
		/// derived synchronizers.
		/// </summary>
		protected (ProcessSchemaManager ProcessSchemaManager, Guid DefaultSchemaUId, Guid SchemaGetPackageUId, Guid ProcessSchemaUId) PrepareProcessData(ProcessSchema process) {
			var processSchemaManager = process.ProcessSchemaManager;
			var defaultSchemaUId = processSchemaManager.DefSchema.UId;
			var schemaGetPackageUId = GetParentOrProcessUId(process.UId, process.ParentSchemaUId, defaultSchemaUId);
			return (processSchemaManager, defaultSchemaUId, schemaGetPackageUId, process.UId);
		}

		/// <summary>
		/// Deletes rows in which bindedColumn or any additional column equals the process UId; a
		/// single parameter is shared by every condition.
		/// </summary>
		protected void RemoveBindedProcessDataByColumns(ProcessSchema process, string bindedColumn, params string[] additionalBindedColumns) {
			var parameter = Core.DB.Column.Parameter(process.UId);
			var deleteQuery = (Core.DB.Delete)new Core.DB.Delete().From(EntitySchemaName)
					.Where(bindedColumn).IsEqual(parameter);
			foreach (var column in additionalBindedColumns) {
				deleteQuery.Or(column).IsEqual(parameter);
			}
			QueryExecutor.Execute(deleteQuery);
		}

		/// <summary>
		/// Builds one insert into the table and lets dataApplier set its columns from the element
		/// before running it.
		/// </summary>
		protected void SaveElementData<T>(T processElement, Action<Core.DB.Insert, T> dataApplier)
				where T : BaseProcessSchemaElement {
			var insert = new Core.DB.Insert().Into(EntitySchemaName);
			dataApplier(insert, processElement);
			QueryExecutor.Execute(insert);
		}

		/// <summary>
		/// Runs one separate insert query per element, in enumeration order.
		/// </summary>
		protected void SaveElementsData<T>(IEnumerable<T> processElements, Action<Core.DB.Insert, T> dataApplier)
				where T : BaseProcessSchemaElement {
			foreach (var processElement in processElements) {
				SaveElementData(processElement, dataApplier);
			}
		}

		public abstract void SaveData(ProcessSchema process);

		public abstract void RemoveData(ProcessSchema process);
	}
}
