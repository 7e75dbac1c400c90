/*
 * Describes the value of a process schema parameter: its source, value text, display text and meta
 * path. The value text is kept in one of two places, chosen by source and data type: formulas,
 * complex localizable types and non-text types use the plain MetaDataValue string, while text
 * types use LocalizableValue. Complex types are also exposed as a LocalizableParameterValuesList
 * that is rebuilt on demand. Data type and reference schema fall back to the owning
 * ProcessParameter when not set locally. Values round-trip through DataWriter and DataReader under
 * short keys, and through binary serialization via GetObjectData and the private constructor.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives

	using Newtonsoft.Json;
	using System;
	using System.Data;
	using System.Diagnostics;
	using System.Runtime.Serialization;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	#endregion

	#region Class: ProcessSchemaParameterValue

	/// <summary>
	/// Process parameter value circuit meta-data object.
	/// </summary>
	[Serializable]
	[JsonObject]
	[DesignModeClass(ResourceManager = "Norlelia.Core")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "Source", Position = 1, MetaPropertyName = "GS1", Group = "General")]
	[DesignModeProperty(Name = "Value", Position = 2, MetaPropertyName = "GS2", Group = "General")]
	[DesignModeProperty(Name = "DisplayValue", Position = 3, Group = "General")]
	[DesignModeProperty(Name = "MetaPath", MetaPropertyName = "GS4")]
	[DesignModeProperty(Name = "ModifiedInSchemaUId", MetaPropertyName = "GS5", UsageType = DesignModeUsageType.None)]
	[DebuggerDisplay("Source = \"{Source}\" Display = {DisplayValue} Value = {Value}")]
	public class ProcessSchemaParameterValue : ICloneable, ISerializable {

		#region Constants: Private

		/// <summary>
		/// Keys written by WriteMetaData and matched by ApplyMetaDataValue; the last two are only
		/// read, never written, here.
		/// </summary>
		private const string SourcePropertyName = "GS1";
		private const string ValuePropertyName = "GS2";
		private const string MetaPathPropertyName = "GS4";
		private const string ModifiedInSchemaUIdPropertyName = "GS5";
		private const string MetaDataCollectionValuePropertyName = "GS6";
		private const string MetaDataValuePropertyName = "GS7";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Not serialized: after deserialization this stays null until set through
		/// ProcessParameter, so the lazy fallbacks below use only the stored fields.
		/// </summary>
		[NonSerialized]
		private ProcessSchemaParameter _processParameter;
		private ProcessSchemaParameterValueSource _source;
		[NonSerialized]
		private DataValueType _dataValueType;
		private Guid _dataValueTypeUId;
		[NonSerialized]
		private LocalizableString _localizableValue;
		[NonSerialized]
		private LocalizableString _localizableDisplayValue;
		[NonSerialized]
		private LocalizableParameterValuesList _localizableCollectionValue;

		private Guid _schemaUId = Guid.Empty;
		private string _schemaManagerName = string.Empty;
		private Guid _referenceSchemaUId = Guid.Empty;

		#endregion

		#region Constructors: Private

		/// <summary>
		/// Source is read first because IsFormula, checked in the Value setter, depends on it, and
		/// DataValueTypeUId comes before the values because it chooses which keys exist and where
		/// Value stores its text. For a text type the Value assignment moves the text into
		/// LocalizableValue and clears the MetaDataValue just read.
		/// </summary>
		private ProcessSchemaParameterValue(SerializationInfo info, StreamingContext context) {
			_source = (ProcessSchemaParameterValueSource)info.GetInt32("Source");

			var dataValueTypeUId = (Guid)info.GetValue("DataValueTypeUId", typeof(Guid));
			DataValueTypeUId = dataValueTypeUId;
			ReferenceSchemaUId = (Guid)info.GetValue("ReferenceSchemaUId", typeof(Guid));
			DisplayValue = info.GetString("DisplayValue");
			if (DataValueType.GetIsComplexLocalizableValueType(dataValueTypeUId)) {
				LocalizableCollectionValue = (LocalizableParameterValuesList)info.GetValue("LocalizableCollectionValue",
					typeof(LocalizableParameterValuesList));
			} else {
				MetaDataValue = info.GetString("MetaDataValue");
				Value = info.GetString("Value");
			}
			MetaPath = info.GetString("MetaPath");
			ResourceItemName = info.GetString("ResourceItemName");
			ModifiedInSchemaUId = (Guid)info.GetValue("ModifiedInSchemaUId", typeof(Guid));
		}


		#endregion

		#region Constructors: Public

		public ProcessSchemaParameterValue() {
		}

		/// <summary>
		/// Creation an instance of the ParameterValue class with source model information.
		/// </summary>
		/// <param name="source"><see cref="ProcessSchemaParameterValue"/>Source model.</param>
		public ProcessSchemaParameterValue(ProcessSchemaParameterValue source) {
			// Copies stored state only; the owning parameter is not carried over, so the copy
			// resolves data type and reference schema from the UIds copied here. The two
			// localizable strings get new instances, while the collection reference is assigned as
			// is.
			_source = source._source;
			LocalizableValue = new LocalizableString(source.LocalizableValue);
			LocalizableDisplayValue = new LocalizableString(source.LocalizableDisplayValue);
			MetaDataValue = source.MetaDataValue;
			DataValueTypeUId = source.DataValueTypeUId;
			LocalizableCollectionValue = source.LocalizableCollectionValue;
			MetaPath = source.MetaPath;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			ReferenceSchemaUId = source.ReferenceSchemaUId;
		}

		/// <summary>
		/// Create ProcessSchemaParameterValue instance with respective <see cref="ProcessSchemaParameter"/> value.
		/// </summary>
		/// <param name="processParameter">Process parameter to set description.</param>
		public ProcessSchemaParameterValue(ProcessSchemaParameter processParameter) {
			_processParameter = processParameter;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Meta-data stored value.
		/// </summary>
		private string MetaDataValue {
			get; set;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Script and Mapping sources count as formulas, and a formula's value is kept as plain
		/// MetaDataValue text whatever its data type.
		/// </summary>
		internal bool IsFormula {
			get {
				return (Source == ProcessSchemaParameterValueSource.Script || Source == ProcessSchemaParameterValueSource.Mapping);
			}
		}

		/// <summary>
		/// Value by default.
		/// </summary>
		internal string DefValue {
			// Compared in ApplyMetaDataValue: a stored value equal to this can still be replaced
			// by the value key.
			get; set;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Process schema parameter description.
		/// </summary>
		[JsonIgnore]
		public ProcessSchemaParameter ProcessParameter {
			get { return _processParameter; }
			internal set { _processParameter = value; }
		}

		/// <summary>
		/// Parameter source.
		/// </summary>
		public ProcessSchemaParameterValueSource Source {
			get { return _source; }
			set { _source = value; }
		}

		/// <summary>
		/// The unique identifier of the entity schema of parameter source.
		/// </summary>
		public Guid SchemaUId {
			get { return _schemaUId; }
			set { _schemaUId = value; }
		}

		/// <summary>
		/// The factory name of the entity schema manager object.
		/// </summary>
		public string SchemaManagerName {
			get { return _schemaManagerName; }
			set { _schemaManagerName = value; }
		}

		/// <summary>
		/// Value data type.
		/// </summary>
		[JsonIgnore]
		public DataValueType DataValueType {
			// A locally set type wins; otherwise the owning parameter's type is taken and cached,
			// and with neither present the result is null.
			get {
				if (_dataValueType != null) {
					return _dataValueType;
				}
				if (ProcessParameter != null) {
					_dataValueType = ProcessParameter.DataValueType;
				}
				return _dataValueType;
			}
			set {
				_dataValueType = value;
				_dataValueTypeUId = value == null ? Guid.Empty : value.UId;
			}
		}

		public Guid DataValueTypeUId {
			// A resolved DataValueType always decides the result and overwrites the stored UId.
			// Otherwise a non-empty UId from the parameter comes before the stored one, so with no
			// type object and no parameter the value given to the setter is returned.
			get {
				if (DataValueType == null) {
					var isSpecifiedProcessParameter = ProcessParameter != null && ProcessParameter.DataValueTypeUId.IsNotEmpty();
					return isSpecifiedProcessParameter ? ProcessParameter.DataValueTypeUId : _dataValueTypeUId;
				}
				_dataValueTypeUId = DataValueType.UId;
				return _dataValueTypeUId;
			}
			// Only the stored UId changes, so a value set here is returned only while
			// DataValueType resolves to null.
			set {
				_dataValueTypeUId = value;
			}
		}

		public Guid ReferenceSchemaUId {
			get {
				if (!_referenceSchemaUId.Equals(Guid.Empty)) {
					return _referenceSchemaUId;
				}
				if (ProcessParameter != null) {
					_referenceSchemaUId = ProcessParameter.ReferenceSchemaUId;
				}
				return _referenceSchemaUId;
			}
			set {
				_referenceSchemaUId = value;
			}
		}

		/// <summary>
		/// Property hidden value.
		/// </summary>
		public string Value {
			// Complex localizable types return the serialized collection, or MetaDataValue when no
			// collection can be restored. Otherwise the localized text wins only when
			// MetaDataValue is null or empty and the text is not: MetaDataValue null with text
			// "abc" gives "abc", MetaDataValue "x" gives "x", and an empty MetaDataValue with no
			// text gives the empty string.
			get {
				if (DataValueType.GetIsComplexLocalizableValueType(DataValueTypeUId)) {
					LocalizableParameterValuesList collection = LocalizableCollectionValue;
					return (collection == null) ? MetaDataValue : collection.GetSerializedItems();
				}
				var result = LocalizableValue.Value;
				var isLocalizableValueType = MetaDataValue.IsNullOrEmpty() && result.IsNotNullOrEmpty();
				return isLocalizableValueType ? result : (MetaDataValue ?? result);
			}
			set {
				// WriteMetaData repeats this condition, so changing one without the other makes
				// the stored value and the written value disagree.
				Guid dataValueType = DataValueTypeUId;
				if (IsFormula || DataValueType.GetIsComplexLocalizableValueType(dataValueType) ||
					!GetIsLocalizableValueType(dataValueType)) {
					MetaDataValue = value;
				} else {
					LocalizableValue.Value = value;
					// Value is moved to instance fields of the LocalizableValue object and
					// should not be stored in metadata MetadataValue field again
					MetaDataValue = null;
				}
			}
		}

		[JsonIgnore]
		public LocalizableString LocalizableValue {
			get {
				// Created on first read, so callers never get null; the setter stores the result
				// of merging the current instance with the new one.
				return _localizableValue ?? (_localizableValue = new LocalizableString());
			}
			set {
				_localizableValue = LocalizableString.Merge(_localizableValue, value);
			}
		}

		/// <summary>
		/// Property hidden design value.
		/// </summary>
		public string MetaPath {
			get; set;
		}

		/// <summary>
		/// Name of resource which is contained localized displaying value.
		/// </summary>
		public string ResourceItemName {
			get; set;
		}

		[JsonIgnore]
		public LocalizableString LocalizableDisplayValue {
			get {
				// Created lazily like LocalizableValue; DisplayValue reads and writes through this
				// instance.
				return _localizableDisplayValue ?? (_localizableDisplayValue = new LocalizableString());
			}
			set {
				_localizableDisplayValue = LocalizableString.Merge(_localizableDisplayValue, value);
			}
		}

		/// <summary>
		/// Value for display in the settings design window process.
		/// </summary>
		public string DisplayValue {
			get {
				return LocalizableDisplayValue.Value;
			}
			set {
				LocalizableDisplayValue.Value = value;
			}
		}

		/// <summary>
		/// Id process schema, editable parameter.
		/// </summary>
		public Guid ModifiedInSchemaUId {
			get; set;
		}

		/// <summary>
		/// Use to access to complex value.
		/// </summary>
		[JsonIgnore]
		public LocalizableParameterValuesList LocalizableCollectionValue {
			get {
				// Built on first read for complex localizable types only, and once built,
				// MetaDataValue is rewritten into the collection's serialized metadata form; for
				// other types this stays null.
				if (_localizableCollectionValue != null) {
					return _localizableCollectionValue;
				}
				if (DataValueType.GetIsComplexLocalizableValueType(DataValueTypeUId)) {
					_localizableCollectionValue = GetRestoredComplexLocalizableValue();
					if (_localizableCollectionValue != null) {
						MetaDataValue = _localizableCollectionValue.GetSerializedMetaDataItems();
					}
				}
				return _localizableCollectionValue;
			}
			set {
				// A null assignment drops the list but leaves MetaDataValue as it was, so the
				// getter can rebuild the list from that string later.
				_localizableCollectionValue = value;
				if (_localizableCollectionValue != null) {
					MetaDataValue = _localizableCollectionValue.GetSerializedMetaDataItems();
				}
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Text-like types; unless the value is a formula, their values live in LocalizableValue
		/// instead of MetaDataValue.
		/// </summary>
		private bool GetIsLocalizableValueType(Guid dataValueTypeUId) {
			return dataValueTypeUId == DataValueType.ShortTextDataValueTypeUId ||
				dataValueTypeUId == DataValueType.MediumTextDataValueTypeUId ||
				dataValueTypeUId == DataValueType.LongTextDataValueTypeUId ||
				dataValueTypeUId == DataValueType.MaxSizeTextDataValueTypeUId ||
				dataValueTypeUId == DataValueType.TextDataValueTypeUId ||
				dataValueTypeUId == DataValueType.SecureTextDataValueTypeUId ||
				dataValueTypeUId == DataValueType.HashTextDataValueTypeUId ||
				dataValueTypeUId == DataValueType.DbObjectNameDataValueTypeUId ||
				dataValueTypeUId == DataValueType.LocalizableStringDataValueTypeUId;
		}

		private LocalizableParameterValuesList GetRestoredComplexLocalizableValue() {
			// MetaDataValue takes priority; only when it is empty is the localized text parsed,
			// and only for the two list types handled below, every other type giving null.
			if (MetaDataValue.IsNotNullOrEmpty()) {
				return LocalizableParameterValuesList.DeserializeData(MetaDataValue);
			}
			var value = LocalizableValue.Value;
			if (value.IsNullOrEmpty()) {
				return null;
			}
			Guid dataValueTypeId = DataValueTypeUId;
			if (dataValueTypeId == DataValueType.LocalizableParameterValuesListDataValueTypeUId) {
				return LocalizableParameterValuesList.DeserializeFrom77FormatData(value, new[] { "Caption" });
			}
			if (dataValueTypeId == DataValueType.EntityColumnMappingCollectionDataValueTypeUId) {
				var mappingCollection = EntityColumnMappingCollection.DeserializeValue(value);
				DataValueTypeManager dataValueTypeManager = GetDataValueTypeManager();
				return mappingCollection.ToLocalizableList(dataValueTypeManager);
			}
			return null;
		}

		private DataValueTypeManager GetDataValueTypeManager() {
			// The parameter's type manager is used when one exists, otherwise a new
			// DataValueTypeManager.
			return  (ProcessParameter != null && ProcessParameter.DataValueTypeManager != null)
				? ProcessParameter.DataValueTypeManager : new DataValueTypeManager();
		}

		#endregion

		#region Methods: Protected

		protected virtual void ApplyMetaDataValue(DataReader reader) {
			// Applies the single property at the reader's current position; names not listed here
			// are ignored.
			switch (reader.CurrentName) {
			case SourcePropertyName:
				Source = reader.GetEnumValue<ProcessSchemaParameterValueSource>();
				break;
			case ValuePropertyName:
				// A value already present is kept unless it equals DefValue, so a value set by an
				// earlier key is not replaced.
				if (MetaDataValue.IsNullOrEmpty() || MetaDataValue == DefValue) {
					MetaDataValue = reader.GetStringValue();
				}
				break;
			case MetaPathPropertyName:
				MetaPath = reader.GetStringValue();
				break;			
			case MetaDataValuePropertyName:
			case MetaDataCollectionValuePropertyName:
				// Unlike the value key, these never replace a non-empty value, even one equal to
				// DefValue.
				if (MetaDataValue.IsNullOrEmpty()) {
					MetaDataValue = reader.GetStringValue();
				}
				break;
			case ModifiedInSchemaUIdPropertyName:
				ModifiedInSchemaUId = reader.GetGuidValue();
				break;
			case "DisplayValue":
				DisplayValue = reader.GetStringValue();
				break;
			case "ReferenceSchemaUId":
				ReferenceSchemaUId = reader.GetGuidValue();
				break;
			}
		}

		/// <summary>
		/// Runs once after every property has been read, so the parameter's virtual schema is
		/// rebuilt from the complete set of values.
		/// </summary>
		protected virtual void CompleteApplyingMetaDataValues() {
			if (ProcessParameter != null) {
				ProcessParameter.CreateVirtualSchema();
			}
		}

		internal void ActualizeFormatData() {
			// Builds the collection only when none exists yet, and assigning it through the setter
			// also rewrites MetaDataValue into the collection's metadata form.
			if (DataValueType.GetIsComplexLocalizableValueType(DataValueTypeUId) && _localizableCollectionValue == null) {
				LocalizableCollectionValue = GetRestoredComplexLocalizableValue();
			}
		}

		#endregion

		#region Methods: Public

		public override bool Equals(object obj) {
			// Compares Source, Value, DisplayValue and MetaPath ordinally; data type, reference
			// schema and ModifiedInSchemaUId take no part.
			var anObject = obj as ProcessSchemaParameterValue;
			if (anObject == null) {
				return false;
			}
			if (!Source.Equals(anObject.Source)) {
				return false;
			}
			if (String.CompareOrdinal(Value, anObject.Value) != 0) {
				return false;
			}
			if (String.CompareOrdinal(DisplayValue, anObject.DisplayValue) != 0) {
				return false;
			}
			if (String.CompareOrdinal(MetaPath, anObject.MetaPath) != 0) {
				return false;
			}
			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Create a copy of the instance.
		/// </summary>
		/// <returns><see cref="ProcessSchemaParameterValue"/> A copy of the instance.</returns>
		public virtual object Clone() {
			return new ProcessSchemaParameterValue(this);
		}

		/// <summary>
		/// Saves <see cref="ProcessSchemaParameterValue"/> value in.
		/// </summary>
		/// <param name="writer">Process design meta-information recorder in the hierarchy.</param>
		public virtual void WriteMetaData(DataWriter writer) {
			// Non-formula text values are not written under the value key here; None, null and
			// Guid.Empty are passed as the defaults for Source, MetaPath and ModifiedInSchemaUId.
			writer.WriteValue(SourcePropertyName, Source, ProcessSchemaParameterValueSource.None);
			Guid dataValueType = DataValueTypeUId;
			if (IsFormula || DataValueType.GetIsComplexLocalizableValueType(dataValueType) ||
					!GetIsLocalizableValueType(dataValueType)) {
				writer.WriteValue(ValuePropertyName, MetaDataValue ?? Value, null);
			}
			writer.WriteValue(MetaPathPropertyName, MetaPath, null);			
			writer.WriteValue(ModifiedInSchemaUIdPropertyName, ModifiedInSchemaUId, Guid.Empty);
		}

		/// <summary>
		/// Loads parameter meta-data.
		/// </summary>
		/// <param name="reader">Process from meta-information parameter loader circuit.</param>
		public virtual void ReadMetaData(DataReader reader) {
			// Expects the reader to be on the first property; each property is applied before the
			// reader advances, and an empty or null name ends the loop.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyMetaDataValue(reader);
				reader.Read();
			}
			CompleteApplyingMetaDataValues();
		}

		#endregion

		#region Methods: Public

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("Source", _source);
			// Resolved once, so the UId written and the branch taken below agree; keys mirror the
			// private deserialization constructor.
			Guid dataValueTypeUId = DataValueTypeUId;
			info.AddValue("DataValueTypeUId", dataValueTypeUId);
			info.AddValue("ReferenceSchemaUId", ReferenceSchemaUId);
			info.AddValue("DisplayValue", DisplayValue);
			// Every complex localizable type is written as a collection, matching what
			// deserialization reads.
			if (DataValueType.GetIsComplexLocalizableValueType(dataValueTypeUId)) {
				info.AddValue("LocalizableCollectionValue", LocalizableCollectionValue);
			} else {
				info.AddValue("MetaDataValue", MetaDataValue);
				info.AddValue("Value", Value);
			}
			info.AddValue("MetaPath", MetaPath);
			info.AddValue("ResourceItemName", ResourceItemName);
			info.AddValue("ModifiedInSchemaUId", ModifiedInSchemaUId);
		}

		#endregion

	}


	#endregion

}
