/*
 * Keeps the runtime state of flow processes (component sets, flow schemas, flow visitors,
 * parameter values and parameter info) in a PersistentStore, with an in-memory ConcurrentStore
 * cache in front of each kind. Reads check the cache first; on a miss they load from the
 * persistent store and fill the cache, and writes go to both. Every persistent key is a string
 * prefix plus a Guid, and each persistent call also passes that Guid. Parameter values are cached
 * in one store per CLR type. A per-process set of written paths, stored as its own persistent
 * entry, is what GetParameterValue, ContainsParameterPath and RemoveParameterValues use to know
 * which paths exist. The persistent store is a static field, so all instances share it.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;

	#region Class: FlowEngineStateService

	public class FlowEngineStateService : IProcessComponentSetStateService, IProcessParameterStore,
		IFlowSchemaStateService {

		#region Fields: Private

		/// <summary>
		/// Resource manager name passed with the resource keys of the localizable not-found
		/// exception messages.
		/// </summary>
		private const string ResourceManagerName = "Norlelia.Core";

		/// <summary>
		/// Each key prefix is followed directly by a Guid; for example, FlowSchemaPrefixKey gives
		/// "flowSchema:" + schemaId.
		/// </summary>
		private const string ProcessComponentSetPrefix = "processComponentSet_data:";
		private const string ProcessComponentSetUserInfoPrefix = "processComponentSet_userinfo:";

		private const string FlowSchemaPrefixKey = "flowSchema:";
		private const string FlowVisitorPrefixKey = "flowVisitor:";

		/// <summary>
		/// Parameter keys are prefix + processUId + ":" + path, so the same path under two
		/// processes gives two distinct keys.
		/// </summary>
		private const string ProcessParameterPrefixKey = "processParameter:";
		private const string ProcessParameterInfoPrefixKey = "processParameterInfo:";
		private const string ProcessParametersPathDelimeter = ":";
		/// <summary>
		/// Used in place of a parameter path to name the entry that holds the set of paths, under
		/// both the value prefix and the info prefix.
		/// </summary>
		private const string ProcessParameterPathsPrefix = "parameterPathes";

		/// <summary>
		/// Builds a ProcessComponentSet from the stored data string and user-info string; when this
		/// is null, FindProcessComponentSet never reads the persistent store.
		/// </summary>
		private readonly Func<string, string, ProcessComponentSet> _processComponentSetRestoreMethod;
		private readonly Common.Json.LocalizableStringJsonConverter _localizableStringJsonConverter;

		#region Fields: ParameterValue

		/// <summary>
		/// Holds all the typed value caches, filled by Initialize, so RemoveParameterValues can
		/// drop a key from each of them without knowing its type.
		/// </summary>
		private readonly List<ConcurrentStore<string>> _parameterValuesLocalStores;
		/// <summary>
		/// One cache per value type. The same absolute key can sit in more than one of them, and
		/// FindValue settles that by its fixed lookup order.
		/// </summary>
		private readonly ConcurrentStore<string, string> _parameterStringValuesLocalStore;
		private readonly ConcurrentStore<string, int> _parameterIntValuesLocalStore;
		private readonly ConcurrentStore<string, Guid> _parameterGuidValuesLocalStore;
		private readonly ConcurrentStore<string, bool> _parameterBoolValuesLocalStore;
		private readonly ConcurrentStore<string, decimal> _parameterDecimalValuesLocalStore;
		private readonly ConcurrentStore<string, DateTime> _parameterDateTimeValuesLocalStore;
		private readonly ConcurrentStore<string, Enum> _parameterEnumValuesLocalStore;
		private readonly ConcurrentStore<string, double> _parameterDoubleValuesLocalStore;
		private readonly ConcurrentStore<string, Common.LocalizableString> _localizableStringValuesLocalStore;

		#endregion

		/// <summary>
		/// Caches deserialized schemas keyed by SchemaId, visitors keyed by process UId, and
		/// component sets keyed by their UId.
		/// </summary>
		private readonly ConcurrentStore<Guid, FlowSchema> _flowSchemaLocalStore;
		private readonly ConcurrentStore<Guid, FlowVisitor> _flowVisitorLocalStore;
		private readonly ConcurrentStore<Guid, ProcessComponentSet> _processComponentSetLocalStore;

		/// <summary>
		/// Static, so assigning it through any constructor or the property replaces the store seen
		/// by every instance.
		/// </summary>
		private static PersistentStore _persistentStore;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates empty caches and registers the typed ones; the persistent store is whatever the
		/// static field already holds.
		/// </summary>
		public FlowEngineStateService() {
			_processComponentSetLocalStore = new ConcurrentStore<Guid, ProcessComponentSet>();
			_flowSchemaLocalStore = new ConcurrentStore<Guid, FlowSchema>();
			_flowVisitorLocalStore = new ConcurrentStore<Guid, FlowVisitor>();
			_localizableStringJsonConverter = new Common.Json.LocalizableStringJsonConverter();

			#region Values

			_parameterIntValuesLocalStore = new ConcurrentStore<string, int>();
			_parameterEnumValuesLocalStore = new ConcurrentStore<string, Enum>();
			_parameterGuidValuesLocalStore = new ConcurrentStore<string, Guid>();
			_parameterBoolValuesLocalStore = new ConcurrentStore<string, bool>();
			_parameterStringValuesLocalStore = new ConcurrentStore<string, string>();
			_parameterDecimalValuesLocalStore = new ConcurrentStore<string, decimal>();
			_parameterDateTimeValuesLocalStore = new ConcurrentStore<string, DateTime>();
			_localizableStringValuesLocalStore = new ConcurrentStore<string, Common.LocalizableString>();
			_parameterDoubleValuesLocalStore = new ConcurrentStore<string, double>();

			_parameterValuesLocalStores = new List<ConcurrentStore<string>>();

			#endregion

			Initialize();
		}

		/// <summary>
		/// Also sets the shared static store, which every other instance then uses too.
		/// </summary>
		public FlowEngineStateService(PersistentStore store)
			: this() {
			_persistentStore = store;
		}

		/// <summary>
		/// With the other constructors the restore method stays null, so component sets can only be
		/// found in the cache.
		/// </summary>
		public FlowEngineStateService(Func<string, string, ProcessComponentSet> processComponentSetRestoreMethod, PersistentStore store)
			: this(store) {
			_processComponentSetRestoreMethod = processComponentSetRestoreMethod;
		}

		#endregion

		#region Properties: Private

		private ConcurrentStore<Guid, ProcessComponentSet> ProcessComponentSetLocalStore {
			get {
				return _processComponentSetLocalStore;
			}
		}

		#endregion

		#region Properties: Public

		public PersistentStore PersistentStore {
			get {
				return _persistentStore;
			}
			set {
				_persistentStore = value;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// A new typed value store must be added here to be cleared by RemoveParameterValues. It
		/// must also be checked in FindValue to be found by untyped lookups.
		/// </summary>
		private void Initialize() {
			_parameterValuesLocalStores.Add(_parameterGuidValuesLocalStore);
			_parameterValuesLocalStores.Add(_parameterIntValuesLocalStore);
			_parameterValuesLocalStores.Add(_parameterStringValuesLocalStore);
			_parameterValuesLocalStores.Add(_parameterBoolValuesLocalStore);
			_parameterValuesLocalStores.Add(_parameterDateTimeValuesLocalStore);
			_parameterValuesLocalStores.Add(_parameterDoubleValuesLocalStore);
			_parameterValuesLocalStores.Add(_localizableStringValuesLocalStore);
			_parameterValuesLocalStores.Add(_parameterEnumValuesLocalStore);
			_parameterValuesLocalStores.Add(_parameterDecimalValuesLocalStore);
		}

		private string GetProcessComponentSetKey(Guid uId) {
			return ProcessComponentSetPrefix + uId;
		}

		private string GetUserInfoKey(Guid uId) {
			return ProcessComponentSetUserInfoPrefix + uId;
		}

		private string GetFlowSchemaKey(Guid uId) {
			return FlowSchemaPrefixKey + uId;
		}

		private string GetFlowVisitorKey(Guid uId) {
			return FlowVisitorPrefixKey + uId;
		}

		/// <summary>
		/// For path "Order.Amount" this gives "processParameter:" + processUId + ":Order.Amount".
		/// </summary>
		private string GetAbsoluteProcessParameterKey(Guid processUId, string parameterPath) {
			return ProcessParameterPrefixKey +
				processUId +
				ProcessParametersPathDelimeter +
				parameterPath;
		}

		private string GetAbsoluteProcessParameterInfoKey(Guid processUId, string parameterPath) {
			return ProcessParameterInfoPrefixKey +
				processUId +
				ProcessParametersPathDelimeter +
				parameterPath;
		}

		/// <summary>
		/// The Guid goes into the message in braced, uppercase "B" form.
		/// </summary>
		private void ThrowItemNotFoundException(Guid uid) {
			throw new Common.ItemNotFoundException(
				new Common.LocalizableString(ResourceManagerName, "MetaItemCollection.Exception.ItemNotFoundBy.UId"),
				new string[] {
					uid.ToString("B").ToUpper()
				});
		}

		/// <summary>
		/// Message arguments are the path first, then processUId in default format.
		/// </summary>
		private void ThrowItemNotFoundException(Guid processUId, string parameterPath) {
			throw new Common.ItemNotFoundException(
				new Common.LocalizableString(ResourceManagerName, "ProcessEngine.Exception.ItemNotFoundBy.Path"),
				new string[] {
					parameterPath,
					processUId.ToString()
				});
		}

		/// <summary>
		/// Replaces the whole stored path set, kept under the reserved path name for processUId.
		/// </summary>
		private void SetProcessParameterPaths(Guid processUId, HashSet<string> processParameterPathes) {
			string absoluteKey = GetAbsoluteProcessParameterKey(processUId, ProcessParameterPathsPrefix);
			_persistentStore[absoluteKey, processUId] = processParameterPathes;
		}

		/// <summary>
		/// Read-modify-write: loads the current set (empty when none is stored), adds the path and
		/// writes the set back. Adding a path that is already present leaves the HashSet unchanged.
		/// </summary>
		private void AddOrUpdateParameterPaths(Guid processUId, string parameterPath) {
			var processParameterPathes = GetProcessParameterPathes(processUId);
			processParameterPathes.Add(parameterPath);
			SetProcessParameterPaths(processUId, processParameterPathes);
		}

		/// <summary>
		/// Checks that processUId is not Guid.Empty and that parameterPath is neither null nor
		/// empty; the value setters and getters call this before building a key.
		/// </summary>
		private void VerifyArguments(Guid processUId, string parameterPath) {
			Common.ValidateUtilities.CheckArgumentEmpty(processUId, "processUId");
			Common.ValidateUtilities.CheckArgumentNullOrEmpty(parameterPath, "parameterPath");
		}

		#region VariableValues

		/// <summary>
		/// Returns true only when the key is already cached with an equal value: cached 5 with new
		/// 5 gives true, cached 5 with new 6 gives false. For reference types, two nulls also count
		/// as equal. A cache miss returns false, so a value not yet loaded in this instance is
		/// written again.
		/// </summary>
		private bool SkipAddValue<T>(string key, T value, ConcurrentStore<string, T> localStore) {
			T existValue;
			if (!localStore.TryGetValue(key, out existValue)) {
				return false;
			}
			if (!typeof(T).IsValueType && existValue == null) {
				return value == null;
			}
			return existValue.Equals(value);
		}

		/// <summary>
		/// When the value is unchanged nothing is written. Otherwise the cache, then the persistent
		/// entry, then the path set are updated, so a path is listed only after its value is
		/// stored.
		/// </summary>
		private void SetParameterValue<T>(Guid uId, string path, T value, ConcurrentStore<string, T> localStore) {
			VerifyArguments(uId, path);
			string key = GetAbsoluteProcessParameterKey(uId, path);
			if (SkipAddValue(key, value, localStore)) {
				return;
			}
			localStore.AddOrUpdate(key, value);
			_persistentStore[key, uId] = value;
			AddOrUpdateParameterPaths(uId, path);
		}

		/// <summary>
		/// A cache hit returns at once. On a miss the raw persistent object is loaded, converted
		/// and cached in this type's store, so later reads skip the persistent store. A null
		/// persistent value counts as not found.
		/// </summary>
		private bool TryGetParameterValue<T>(Guid processUId, string parameterPath, out T value,
			ConcurrentStore<string, T> valuesLocalStore) {
			VerifyArguments(processUId, parameterPath);
			string absoluteKey = GetAbsoluteProcessParameterKey(processUId, parameterPath);
			if (valuesLocalStore.TryGetValue(absoluteKey, out value)) {
				return true;
			}
			object peristentValue = _persistentStore[absoluteKey, processUId];
			if (peristentValue == null) {
				return false;
			}
			Type pType = peristentValue.GetType();
			Type tType = typeof(T);
			// When the helper reports the stored type and T as compatible, the value goes through
			// Convert.ChangeType with the invariant culture. Otherwise it is cast directly, which
			// throws InvalidCastException if the stored object is not a T.
			value = ProcessExpressionHelper.GetIsImplicitlyCastCompatibleTypesForInt(pType, tType)
				? (T)Convert.ChangeType(peristentValue, tType, global::System.Globalization.CultureInfo.InvariantCulture)
				: (T)peristentValue;
			AddOrUpdateLocalStore(absoluteKey, value, valuesLocalStore);
			return true;
		}

		private void AddOrUpdateLocalStore<T>(string key, T value, ConcurrentStore<string, T> valuesLocalStore) {
			valuesLocalStore.AddOrUpdate(key, value);
		}

		#region LocalizableValue

		/// <summary>
		/// A LocalizableString without a value becomes an empty string, not null.
		/// </summary>
		private string ConvertToStringValue(Common.LocalizableString localizableString) {
			if (!localizableString.HasValue) {
				return string.Empty;
			}
			return localizableString.Value;
		}

		/// <summary>
		/// Only JsonReaderException is treated as "not JSON"; other exceptions from deserializing
		/// propagate. The string getters use a false result to fall back to plain text.
		/// </summary>
		private bool TryDeserializeLocalizableValue(string parameterValue, out Common.LocalizableString value) {
			try {
				value = (Common.LocalizableString)Common.Json.Json.Deserialize(parameterValue, typeof(Common.LocalizableString),
					new global::Newtonsoft.Json.JsonConverter[] { _localizableStringJsonConverter });
			}
			catch (global::Newtonsoft.Json.JsonReaderException) {
				value = null;
				return false;
			}
			return true;
		}

		#endregion

		#endregion

		/// <summary>
		/// Whether a parameter exists is decided by membership in the persisted path set, not by
		/// any cache.
		/// </summary>
		private bool ContainsParameterKey(Guid processUId, string parameterPath) {
			var processParameterPathes = GetProcessParameterPathes(processUId);
			return processParameterPathes.Contains(parameterPath);
		}

		#region VariableValues

		/// <summary>
		/// Checks the caches in a fixed order (Guid, string, LocalizableString, bool, DateTime,
		/// int, decimal, double, Enum) and returns the first hit. With no hit it returns the raw
		/// persistent object without caching it; for a LocalizableString that object is its JSON
		/// string.
		/// </summary>
		private object FindValue(Guid processUId, string parameterPath) {
			string absoluteKey = GetAbsoluteProcessParameterKey(processUId, parameterPath);
			Guid guidValue;
			if (_parameterGuidValuesLocalStore.TryGetValue(absoluteKey, out guidValue)) {
				return guidValue;
			}
			string stringValue;
			if (_parameterStringValuesLocalStore.TryGetValue(absoluteKey, out stringValue)) {
				return stringValue;
			}
			Common.LocalizableString isValue;
			if (_localizableStringValuesLocalStore.TryGetValue(absoluteKey, out isValue)) {
				return isValue;
			}
			bool boolValue;
			if (_parameterBoolValuesLocalStore.TryGetValue(absoluteKey, out boolValue)) {
				return boolValue;
			}
			DateTime dateValue;
			if (_parameterDateTimeValuesLocalStore.TryGetValue(absoluteKey, out dateValue)) {
				return dateValue;
			}
			int intValue;
			if (_parameterIntValuesLocalStore.TryGetValue(absoluteKey, out intValue)) {
				return intValue;
			}
			decimal decimalValue;
			if (_parameterDecimalValuesLocalStore.TryGetValue(absoluteKey, out decimalValue)) {
				return decimalValue;
			}
			double doubleValue;
			if (_parameterDoubleValuesLocalStore.TryGetValue(absoluteKey, out doubleValue)) {
				return doubleValue;
			}
			Enum enumValue;
			if (_parameterEnumValuesLocalStore.TryGetValue(absoluteKey, out enumValue)) {
				return enumValue;
			}
			return _persistentStore[absoluteKey, processUId];
		}

		#endregion

		#endregion

		#region Methods: Public

		#region IProcessComponentSetStateService

		/// <summary>
		/// On a cache miss with a restore method set, reads the data and user-info strings from
		/// their own keys. The restored set is cached under the UId it reports.
		/// </summary>
		public ProcessComponentSet FindProcessComponentSet(Guid processComponentSetUId) {
			ProcessComponentSet processComponentSet;
			if (ProcessComponentSetLocalStore.TryGetValue(processComponentSetUId, out processComponentSet)) {
				return processComponentSet;
			}
			if (_processComponentSetRestoreMethod == null) {
				return null;
			}
			string processComponentSetKey = GetProcessComponentSetKey(processComponentSetUId);
			var processComponentSetData =
				_persistentStore.GetValue<string>(processComponentSetKey, processComponentSetUId);

			string userInfoKey = GetUserInfoKey(processComponentSetUId);
			var userInfo = _persistentStore.GetValue<string>(userInfoKey, processComponentSetUId);

			processComponentSet = _processComponentSetRestoreMethod(processComponentSetData, userInfo);
			ProcessComponentSetLocalStore.AddOrUpdate(processComponentSet.UId, processComponentSet);
			return processComponentSet;
		}

		/// <summary>
		/// Same lookup as FindProcessComponentSet, but a missing set throws ItemNotFoundException.
		/// </summary>
		public ProcessComponentSet GetProcessComponentSet(Guid processComponentSetUId) {
			ProcessComponentSet processComponentSet = FindProcessComponentSet(processComponentSetUId);
			if (processComponentSet == null) {
				ThrowItemNotFoundException(processComponentSetUId);
			}
			return processComponentSet;
		}

		/// <summary>
		/// Persists GetPropertiesData() under the data key and caches the instance itself; the
		/// user-info key is not written here.
		/// </summary>
		public void SaveProcessComponentSet(ProcessComponentSet processComponentSet) {
			Guid processComponentSetUId = processComponentSet.UId;
			string key = GetProcessComponentSetKey(processComponentSetUId);
			_persistentStore[key, processComponentSetUId] = processComponentSet.GetPropertiesData();
			ProcessComponentSetLocalStore.AddOrUpdate(processComponentSetUId, processComponentSet);
		}

		/// <summary>
		/// Also removes the parameter info stored under the same Guid, so the component set's UId
		/// serves as the processUId of its parameter info.
		/// </summary>
		public void RemoveProcessComponentSet(Guid processComponentSetUId) {
			string key = GetProcessComponentSetKey(processComponentSetUId);
			_persistentStore.Remove(key, processComponentSetUId);
			ProcessComponentSetLocalStore.Remove(processComponentSetUId);
			RemoveParametersInfo(processComponentSetUId);
		}

		#endregion

		#region IFlowSchemaStateService

		/// <summary>
		/// An empty or missing serialized schema returns null (the out value left by the failed
		/// cache lookup) and caches nothing.
		/// </summary>
		public FlowSchema FindFlowSchema(Guid schemaId) {
			FlowSchema flowSchema;
			if (_flowSchemaLocalStore.TryGetValue(schemaId, out flowSchema)) {
				return flowSchema;
			}
			string key = GetFlowSchemaKey(schemaId);
			var serializedSchema = _persistentStore.GetValue<string>(key, schemaId);
			if (Common.StringUtilities.IsNullOrEmpty(serializedSchema)) {
				return flowSchema;
			}
			flowSchema = FlowSchema.Deserialize(serializedSchema);
			_flowSchemaLocalStore.AddOrUpdate(schemaId, flowSchema);
			return flowSchema;
		}

		public FlowSchema GetFlowSchema(Guid schemaId) {
			FlowSchema schema = FindFlowSchema(schemaId);
			if (schema == null) {
				ThrowItemNotFoundException(schemaId);
			}
			return schema;
		}

		/// <summary>
		/// A restored visitor is created with this service and the given schema, then cached by
		/// processUId. Later calls return that cached visitor whatever schema they pass. Returns
		/// null when nothing is stored.
		/// </summary>
		public FlowVisitor FindFlowVisitor(Guid processUId, FlowSchema flowSchema) {
			FlowVisitor flowVisitor;
			if (_flowVisitorLocalStore.TryGetValue(processUId, out flowVisitor)) {
				return flowVisitor;
			}
			string key = GetFlowVisitorKey(processUId);
			var serializedFlowVisitor = _persistentStore.GetValue<string>(key, processUId);
			if (Common.StringUtilities.IsNotNullOrEmpty(serializedFlowVisitor)) {
				flowVisitor = new FlowVisitor(this);
				flowVisitor.RestoreState(flowSchema, serializedFlowVisitor);
				_flowVisitorLocalStore.AddOrUpdate(processUId, flowVisitor);
			}
			return flowVisitor;
		}

		/// <summary>
		/// Writes the serialized schema and caches the instance, so a later Find returns this same
		/// object rather than a deserialized copy.
		/// </summary>
		public void SaveFlowSchema(FlowSchema flowSchema) {
			Guid schemaId = flowSchema.SchemaId;
			string key = GetFlowSchemaKey(schemaId);
			_persistentStore[key, schemaId] = flowSchema.Serialize();
			_flowSchemaLocalStore.AddOrUpdate(schemaId, flowSchema);
		}

		/// <summary>
		/// Serialize runs before anything is written, so an exception there leaves both the
		/// persistent store and the cache unchanged.
		/// </summary>
		public void SaveFlowVisitor(FlowVisitor flowVisitor) {
			Guid processUId = flowVisitor.ProcessUId;
			var serializedFlowVisitor = flowVisitor.Serialize();
			string key = GetFlowVisitorKey(processUId);
			_persistentStore[key, processUId] = serializedFlowVisitor;
			_flowVisitorLocalStore.AddOrUpdate(processUId, flowVisitor);
		}

		public void RemoveFlowSchema(Guid flowSchemaUId) {
			string key = GetFlowSchemaKey(flowSchemaUId);
			_persistentStore.Remove(key, flowSchemaUId);
			_flowSchemaLocalStore.Remove(flowSchemaUId);
		}

		public void RemoveFlowVisitor(Guid processUId) {
			string key = GetFlowVisitorKey(processUId);
			_persistentStore.Remove(key, processUId);
			_flowVisitorLocalStore.Remove(processUId);
		}

		#endregion

		#region IProcessParameterStore

		#region ParametersInfo

		/// <summary>
		/// Info paths live under the info prefix with the reserved name; when none are stored, a
		/// new empty set is returned.
		/// </summary>
		public HashSet<string> GetParameterInfoPathes(Guid processUId) {
			string absoluteKey = GetAbsoluteProcessParameterInfoKey(processUId, ProcessParameterPathsPrefix);
			var defaultValue = new HashSet<string>();
			return _persistentStore.GetValue<HashSet<string>>(absoluteKey, processUId, defaultValue);
		}

		/// <summary>
		/// Returns null for a missing entry and also for a stored object that is not a
		/// ProcessParameterInfo.
		/// </summary>
		public ProcessParameterInfo FindParameterInfo(Guid processUId, string parameterPath) {
			string absoluteKey = GetAbsoluteProcessParameterInfoKey(processUId, parameterPath);
			return _persistentStore[absoluteKey, processUId] as ProcessParameterInfo;
		}

		/// <summary>
		/// The not-found message names only processUId, through the single-Guid overload.
		/// </summary>
		public ProcessParameterInfo GetParameterInfo(Guid processUId, string parameterPath) {
			ProcessParameterInfo parameterInfo = FindParameterInfo(processUId, parameterPath);
			if (parameterInfo == null) {
				ThrowItemNotFoundException(processUId);
			}
			return parameterInfo;
		}

		/// <summary>
		/// Merges the new paths into the existing set, writes each info under its own key, then
		/// writes the merged set once. An empty dictionary still rewrites the set unchanged, and
		/// paths here are not passed through VerifyArguments.
		/// </summary>
		public void SaveParametersInfo(Guid processUId, IDictionary<string, ProcessParameterInfo> pathParametersInfo) {
			Common.ValidateUtilities.CheckArgumentNull(pathParametersInfo, "pathParametersInfo");
			var infoPathes = GetParameterInfoPathes(processUId);
			foreach (KeyValuePair<string, ProcessParameterInfo> pair in pathParametersInfo) {
				string absoluteKey = GetAbsoluteProcessParameterInfoKey(processUId, pair.Key);
				infoPathes.Add(pair.Key);
				_persistentStore[absoluteKey, processUId] = pair.Value;
			}
			string keyInfo = GetAbsoluteProcessParameterInfoKey(processUId, ProcessParameterPathsPrefix);
			_persistentStore[keyInfo, processUId] = infoPathes;
		}

		/// <summary>
		/// Writes the info before adding its path to the stored path set.
		/// </summary>
		public void SaveParameterInfo(Guid processUId, string parameterPath, ProcessParameterInfo parameterInfo) {
			VerifyArguments(processUId, parameterPath);
			Common.ValidateUtilities.CheckArgumentNull(parameterInfo, "parameterInfo");
			string absoluteKey = GetAbsoluteProcessParameterInfoKey(processUId, parameterPath);
			_persistentStore[absoluteKey, processUId] = parameterInfo;
			string keyInfo = GetAbsoluteProcessParameterInfoKey(processUId, ProcessParameterPathsPrefix);
			var infoPathes = GetParameterInfoPathes(processUId);
			infoPathes.Add(parameterPath);
			_persistentStore[keyInfo, processUId] = infoPathes;
		}

		/// <summary>
		/// Removes each listed info entry first, then the path-set entry itself.
		/// </summary>
		public void RemoveParametersInfo(Guid processUId) {
			var infoPathes = GetParameterInfoPathes(processUId);
			if (infoPathes != null) {
				foreach (var infoPath in infoPathes) {
					string key = GetAbsoluteProcessParameterInfoKey(processUId, infoPath);
					_persistentStore.Remove(key, processUId);
				}
			}
			string keyInfo = GetAbsoluteProcessParameterInfoKey(processUId, ProcessParameterPathsPrefix);
			_persistentStore.Remove(keyInfo, processUId);
		}

		/// <summary>
		/// Goes through GetParameterInfo, so a listed path whose info entry is missing throws
		/// instead of being skipped.
		/// </summary>
		public Dictionary<string, ProcessParameterInfo> GetParametersMapInfo(Guid processUId) {
			var actionInfoMap = new Dictionary<string, ProcessParameterInfo>();
			var actionInfoPathes = GetParameterInfoPathes(processUId);
			foreach (var actionInfoPath in actionInfoPathes) {
				ProcessParameterInfo actionInfo = GetParameterInfo(processUId, actionInfoPath);
				actionInfoMap[actionInfoPath] = actionInfo;
			}
			return actionInfoMap;
		}

		#endregion

		#region ParameterValues

		/// <summary>
		/// Returns the stored path set, or a new empty set when none is stored. Callers that change
		/// it must write it back, as AddOrUpdateParameterPaths does.
		/// </summary>
		public HashSet<string> GetProcessParameterPathes(Guid processUId) {
			string absoluteKey = GetAbsoluteProcessParameterKey(processUId, ProcessParameterPathsPrefix);
			var defaultValue = new HashSet<string>();
			return _persistentStore.GetValue<HashSet<string>>(absoluteKey, processUId, defaultValue);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, int value) {
			SetParameterValue(processUId, parameterPath, value, _parameterIntValuesLocalStore);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, Guid value) {
			SetParameterValue(processUId, parameterPath, value, _parameterGuidValuesLocalStore);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, decimal value) {
			SetParameterValue(processUId, parameterPath, value, _parameterDecimalValuesLocalStore);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, string value) {
			SetParameterValue(processUId, parameterPath, value, _parameterStringValuesLocalStore);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, Enum value) {
			SetParameterValue(processUId, parameterPath, value, _parameterEnumValuesLocalStore);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, DateTime value) {
			SetParameterValue(processUId, parameterPath, value, _parameterDateTimeValuesLocalStore);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, bool value) {
			SetParameterValue(processUId, parameterPath, value, _parameterBoolValuesLocalStore);
		}

		/// <summary>
		/// Same flow as the generic setter, except that the cache holds the object while the
		/// persistent entry holds its JSON, serialized with the localizable converter. A null
		/// string is stored as null.
		/// </summary>
		public void SetParameterValue(Guid processUId, string parameterPath, Common.LocalizableString localizableString) {
			VerifyArguments(processUId, parameterPath);
			string key = GetAbsoluteProcessParameterKey(processUId, parameterPath);
			if (SkipAddValue(key, localizableString, _localizableStringValuesLocalStore)) {
				return;
			}
			_localizableStringValuesLocalStore.AddOrUpdate(key, localizableString);
			object serializedLocalizableString = null;
			if (localizableString != null) {
				serializedLocalizableString = Common.Json.Json.Serialize((object)localizableString,
					_localizableStringJsonConverter);
			}
			_persistentStore[key, processUId] = serializedLocalizableString;
			AddOrUpdateParameterPaths(processUId, parameterPath);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, double value) {
			SetParameterValue(processUId, parameterPath, value, _parameterDoubleValuesLocalStore);
		}

		/// <summary>
		/// Looks up the string cache first, then the LocalizableString cache (converted to its
		/// Value), then the persistent entry. Stored JSON is deserialized and cached as a
		/// LocalizableString; text that fails to parse is taken as a plain string and cached as
		/// one.
		/// </summary>
		public bool TryGetParameterValue(Guid processUId, string parameterPath, out string value) {
			VerifyArguments(processUId, parameterPath);
			string key = GetAbsoluteProcessParameterKey(processUId, parameterPath);
			if (_parameterStringValuesLocalStore.TryGetValue(key, out value)) {
				return true;
			}
			Common.LocalizableString localizableValue;
			if (_localizableStringValuesLocalStore.TryGetValue(key, out localizableValue)) {
				value = ConvertToStringValue(localizableValue);
				return true;
			}
			object pValue = _persistentStore[key, processUId];
			if (pValue == null) {
				return false;
			}
			// The persistent object is cast to string here, so a non-string entry throws
			// InvalidCastException.
			if (TryDeserializeLocalizableValue((string)pValue, out localizableValue)) {
				AddOrUpdateLocalStore(key, localizableValue, _localizableStringValuesLocalStore);
				value = ConvertToStringValue(localizableValue);
				return true;
			}
			value = (string)pValue;
			AddOrUpdateLocalStore(key, value, _parameterStringValuesLocalStore);
			return true;
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out Guid value) {
			return TryGetParameterValue(processUId, parameterPath, out value, _parameterGuidValuesLocalStore);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out int value) {
			return TryGetParameterValue(processUId, parameterPath, out value, _parameterIntValuesLocalStore);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out decimal value) {
			return TryGetParameterValue(processUId, parameterPath, out value, _parameterDecimalValuesLocalStore);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out double value) {
			return TryGetParameterValue(processUId, parameterPath, out value, _parameterDoubleValuesLocalStore);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out Enum value) {
			return TryGetParameterValue(processUId, parameterPath, out value, _parameterEnumValuesLocalStore);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out DateTime value) {
			return TryGetParameterValue(processUId, parameterPath, out value, _parameterDateTimeValuesLocalStore);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out bool value) {
			return TryGetParameterValue(processUId, parameterPath, out value, _parameterBoolValuesLocalStore);
		}

		/// <summary>
		/// Mirrors the string getter: a cached plain string is wrapped in a new LocalizableString,
		/// and unparsable persistent text is cached in the string store, not the localizable one.
		/// </summary>
		public bool TryGetParameterValue(Guid processUId, string parameterPath, out Common.LocalizableString value) {
			VerifyArguments(processUId, parameterPath);
			string key = GetAbsoluteProcessParameterKey(processUId, parameterPath);
			if (_localizableStringValuesLocalStore.TryGetValue(key, out value)) {
				return true;
			}
			string stringValue;
			if (_parameterStringValuesLocalStore.TryGetValue(key, out stringValue)) {
				value = new Common.LocalizableString(stringValue);
				return true;
			}
			object sValue = _persistentStore[key, processUId];
			if (sValue == null) {
				return false;
			}
			stringValue = (string)sValue;
			if (TryDeserializeLocalizableValue(stringValue, out value)) {
				AddOrUpdateLocalStore(key, value, _localizableStringValuesLocalStore);
			} else {
				value = new Common.LocalizableString(stringValue);
				AddOrUpdateLocalStore(key, stringValue, _parameterStringValuesLocalStore);
			}
			return true;
		}

		/// <summary>
		/// Returns null when nothing is cached or stored, without consulting the path set.
		/// </summary>
		public object FindParameterValue(Guid processUId, string parameterPath) {
			VerifyArguments(processUId, parameterPath);
			return FindValue(processUId, parameterPath);
		}

		/// <summary>
		/// Unlike FindParameterValue, throws when the path is not in the persisted path set, even
		/// if a value is cached.
		/// </summary>
		public object GetParameterValue(Guid processUId, string parameterPath) {
			VerifyArguments(processUId, parameterPath);
			if (!ContainsParameterKey(processUId, parameterPath)) {
				ThrowItemNotFoundException(processUId, parameterPath);
			}
			return FindValue(processUId, parameterPath);
		}

		/// <summary>
		/// Removes the path set before its entries. Each key is dropped from every typed cache,
		/// since a path set with values of several types is cached in each of their stores.
		/// </summary>
		public void RemoveParameterValues(Guid processUId) {
			// The set is read before its own entry is removed, so the loop still has the paths to
			// clear.
			var paths = GetProcessParameterPathes(processUId);
			string keyPaths = GetAbsoluteProcessParameterKey(processUId, ProcessParameterPathsPrefix);
			_persistentStore.Remove(keyPaths, processUId);
			if (paths == null) {
				return;
			}
			foreach (var path in paths) {
				string key = GetAbsoluteProcessParameterKey(processUId, path);
				_persistentStore.Remove(key, processUId);
				foreach (var store in _parameterValuesLocalStores) {
					store.Remove(key);
				}
			}
		}

		/// <summary>
		/// Checks only the persisted path set, not the caches.
		/// </summary>
		public bool ContainsParameterPath(Guid processUId, string parameterPath) {
			VerifyArguments(processUId, parameterPath);
			return ContainsParameterKey(processUId, parameterPath);
		}

		#endregion

		#endregion

		#endregion

		// ReSharper disable once InconsistentNaming
		private abstract class ConcurrentStore<TKey> {

			/// <summary>
			/// Base class without the item type, so stores with different item types can share one
			/// list and be cleared by key.
			/// </summary>
			public abstract bool Remove(TKey uId);
		}

		// ReSharper disable once InconsistentNaming
		private class ConcurrentStore<TKey, TItem> : ConcurrentStore<TKey> {

			/// <summary>
			/// Allows many concurrent readers or one writer. Each operation holds the lock only for
			/// its single dictionary call, so a sequence such as check-then-add made of separate
			/// calls is not atomic.
			/// </summary>
			private readonly global::System.Threading.ReaderWriterLockSlim _itemReaderWriterLock =
				new global::System.Threading.ReaderWriterLockSlim();

			private readonly Dictionary<TKey, TItem> _itemDictionary = new Dictionary<TKey, TItem>();

			private IDictionary<TKey, TItem> ItemDictionary {
				get {
					return _itemDictionary;
				}
			}

			public bool TryGetValue(TKey uId, out TItem value) {
				_itemReaderWriterLock.EnterReadLock();
				try {
					return ItemDictionary.TryGetValue(uId, out value);
				}
				finally {
					_itemReaderWriterLock.ExitReadLock();
				}
			}

			/// <summary>
			/// Overwrites any existing item under the key.
			/// </summary>
			public void AddOrUpdate(TKey uId, TItem value) {
				_itemReaderWriterLock.EnterWriteLock();
				try {
					ItemDictionary[uId] = value;
				}
				finally {
					_itemReaderWriterLock.ExitWriteLock();
				}
			}

			/// <summary>
			/// Returns false when the key was absent. Sealed, so removal through the shared list
			/// always takes this locked path.
			/// </summary>
			public sealed override bool Remove(TKey uId) {
				_itemReaderWriterLock.EnterWriteLock();
				try {
					return ItemDictionary.Remove(uId);
				}
				finally {
					_itemReaderWriterLock.ExitWriteLock();
				}
			}
		}
	}

	#endregion
}
