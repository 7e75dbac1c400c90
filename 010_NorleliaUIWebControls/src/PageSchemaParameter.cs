namespace Norlelia.UI.WebControls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: PageSchemaParameter

	/// <summary>
	/// An object representing page schema parameters.
	/// </summary>
	[DesignModeClass(ResourceManager="Norlelia.UI.WebControls")]
	[DesignModeGroup(Name="General", Position=1, ResourceManager="Norlelia.Core")]
	[DesignModeGroup(Name="Data", Position=2)]
	[DesignModeProperty(Name="Caption", Position=2, Group="General", MetaPropertyName=CaptionPropertyName, Editor="xtype=localizabletextedit", ValuesProvider="LocalizableStringProvider", AllowEditInherited=false, ForeignPackageEditMode = ForeignPackageEditMode.ExcludeFromPackageAndPageEdit)]
	[DesignModeProperty(Name="DataValueType", UsageType=DesignModeUsageType.ServerAndClient, Group="Data", Position=3, AllowEditInherited=false, ValuesProvider="PageSchemaParametersDataValueTypeManagerInstanceValuesProvider", MetaPropertyName=DataValueTypeUIdPropertyName, IsRequired=true)]
	[DesignModeProperty(Name="IsRequired", AllowEditInherited=true, UsageType=DesignModeUsageType.ServerAndClient, Group="Data", Position=4, MetaPropertyName=IsRequiredPropertyName)]
	[DesignModeProperty(Name="DefaultValue", AllowEditInherited=true, UsageType=DesignModeUsageType.ServerAndClient, Group="Data", Position=5, MetaPropertyName=DefaultValuePropertyName, DefValue="")]
	[MetaType("{A53AE7DF-C745-4CAB-87CC-89FA546D9554}")]
	public class PageSchemaParameter : MetaItem
	{

		#region Constructor: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="PageSchemaParameter"/> class.
		/// </summary>
		public PageSchemaParameter() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageSchemaParameter"/> class.
		/// </summary>
		/// <param name="source">The source meta item.</param>
		public PageSchemaParameter(PageSchemaParameter source)
			: base(source) {
			// The caption is copied only when it holds a value other than the default caption, so
			// a copy of a parameter with an empty caption keeps its own lazily created caption.
			if(source._caption != null 
				&& source._caption.HasValue
				&& source._caption.Value != _defaultCaption) {
				Caption = new LocalizableString(source.Caption);
			}
			// These assignments go through the setters; IsRequired and DefaultValue also mark
			// ModifiedInSchemaUId if PageSchema is already set on the copy.
			DataValueTypeUId = source.DataValueTypeUId;
			IsRequired = source.IsRequired;
			DefaultValue = source.DefaultValue;
		}

		#endregion

		#region Constants: Private

		/// <summary>
		/// Short keys under which the values are stored in metadata; ApplyMetaDataValue and
		/// WriteMetaData must use the same keys.
		/// </summary>
		private const string CaptionPropertyName = "GU1";
		private const string DataValueTypeUIdPropertyName = "GU2";
		private const string IsRequiredPropertyName = "GU3";
		private const string DefaultValuePropertyName = "GU4";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the page schema.
		/// </summary>
		/// <value>Page schema.</value>
		public PageSchema PageSchema { get; set; }

		/// <summary>
		/// Gets the value indicating whether the schema instance is redefined.
		/// </summary>
		/// <value>True, if the schema instance is redefined, otherwise, false.</value>
		public bool IsOverride {
			get {
				// A parameter counts as overridden once a schema other than the one that created
				// it has changed it.
				return !CreatedInSchemaUId.Equals(ModifiedInSchemaUId);
			}
		}

		/// <summary>
		/// Gets a value indicating whether a value is inherited.
		/// </summary>
		public bool IsInherited {
			get {
				// The result is cached only after ParentMetaSchema is known; while it is null,
				// false is returned without caching, so a later check can still compute it.
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentMetaSchema == null) {
					return false;
				}
				var parentSchemaUId = CreatedInSchemaUId;
				_isInherited = !parentSchemaUId.Equals(ParentMetaSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		/// <summary>
		/// Gets or sets the parameter caption.
		/// </summary>
		/// <value>Parameter caption.</value>
		public LocalizableString Caption {
			get {
				if(_caption == null) {
					_caption = new LocalizableString();
				}
				return _caption;
			}
			set {
				// Assigning merges the new value into the existing caption instead of replacing
				// the object.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		/// <summary>
		/// Gets or sets the line type handler.
		/// </summary>
		public DataValueTypeManager DataValueTypeManager {
			get {
				// Once set or resolved, the manager is cached even if it is null, so a PageSchema
				// attached later is not consulted.
				if(_isDataValueTypeManagerInitialized) {
					return _dataValueTypeManager;
				}
				if(PageSchema != null) {
					_dataValueTypeManager = PageSchema.DataValueTypeManager;
				}
				_isDataValueTypeManagerInitialized = true;
				return _dataValueTypeManager;
			}
			set {
				_dataValueTypeManager = value;
				_isDataValueTypeManagerInitialized = true;
			}
		}

		/// <summary>
		/// This default type id is used until metadata or a caller sets another one.
		/// </summary>
		private Guid _dataValueTypeUId = new Guid("{8B3F29BB-EA14-4ce5-A5C5-293A929B6BA2}");

		/// <summary>
		/// Gets or sets the line type unique identifier.
		/// </summary>
		public Guid DataValueTypeUId {
			get {
				return _dataValueTypeUId;
			}
			set {
				// Setting the same id keeps the resolved type; a new id drops it so the next read
				// resolves it again.
				if(_dataValueTypeUId.Equals(value)) {
					return;
				}
				_dataValueTypeUId = value;
				_dataValueType = null;
				_isDataValueTypeInitialized = false;
			}
		}

		private bool _isDataValueTypeInitialized;
		private DataValueType _dataValueType;

		/// <summary>
		/// Gets or sets the line type.
		/// </summary>
		[MetaTypeProperty("{44C218B2-B10D-47BB-983C-3E1CD4C49C52}", Manager="DataValueTypeManager")]
		public virtual DataValueType DataValueType {
			get {
				if (_isDataValueTypeInitialized) {
					return _dataValueType;
				}
				// An empty id always gives a null type; without a manager the type stays null but
				// is still marked resolved.
				if (Guid.Empty.Equals(_dataValueTypeUId)) {
					_dataValueType = null;
				} else if (DataValueTypeManager != null) {
					_dataValueType = DataValueTypeManager.GetInstanceByUId(_dataValueTypeUId);
				}
				_isDataValueTypeInitialized = true;
				return _dataValueType;
			}
			set {
				if (_dataValueType == value) {
					return;
				}
				_dataValueType = value;
				// Keeps the id in step with the type object; a null type stores Guid.Empty.
				_dataValueTypeUId = _dataValueType == null ? Guid.Empty : _dataValueType.UId;
				_isDataValueTypeInitialized = true;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the parameter is required.
		/// </summary>
		/// <value>The value indicating whether the parameter is required.</value>
		[MetaTypeProperty("{84B5D1B5-22D9-4705-BCCC-B1B9A5E706FC}")]
		public bool IsRequired {
			get {
				return _isRequired;
			}
			set {
				_isRequired = value;
				// Any change marks the current page schema as the one that modified the parameter,
				// which feeds IsOverride.
				if (PageSchema != null) {
					ModifiedInSchemaUId = PageSchema.UId;
				}
			}
		}

		/// <summary>
		/// Значение параметра по умолчанию.
		/// </summary>
		[MetaTypeProperty("{CAC885C5-EE81-462A-B8C9-C63344A6E1A4}")]
		public string DefaultValue {
			get {
				return _defaultValue;
			}
			set {
				_defaultValue = value;
				if (PageSchema != null) {
					ModifiedInSchemaUId = PageSchema.UId;
				}
			}
		}

		#endregion

		#region Fields: Private

		private bool _isIsInheritedInitialized;
		private bool _isInherited;

		[DefaultValue("")]
		private LocalizableString _caption;

		private bool _isDataValueTypeManagerInitialized;
		private DataValueTypeManager _dataValueTypeManager;

		private bool _isRequired;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
				Justification="Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultIsRequired;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
				Justification="Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultCaption = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
				Justification="Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultDefaultValue = string.Empty;

		private string _defaultValue = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
				Justification="Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultDataValueTypeUId = Guid.Empty;

		#endregion

		#region Methods: Private

		private void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName, bool resetCachedValues) {
			// Resource key is "<group>.<Name>.Caption", with empty parts and their dots omitted;
			// for group "Page.Parameters" and name "Id" it is "Page.Parameters.Id.Caption".
			Caption.SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(StringUtilities.ConcatIfNotEmpty(resourceGroupName, Name, "."),
					"Caption", "."), resetCachedValues);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Applies meta data.
		/// </summary>
		/// <param name="reader">Reader.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own keys first; keys unknown to this switch are ignored
			// here.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case DataValueTypeUIdPropertyName:
					// Reading through the property setters resets the cached data type and updates
					// ModifiedInSchemaUId when a page schema is attached.
					DataValueTypeUId = reader.GetGuidValue();
					break;
				case IsRequiredPropertyName:
					IsRequired = reader.GetBoolValue();
					break;
				case DefaultValuePropertyName:
					DefaultValue = reader.GetStringValue();
					break;
			}
		}

		/// <summary>
		/// Completes application of meta data.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Reinitializes localizable values.
		/// </summary>
		/// <param name="storage">Resource storage.</param>
		/// <param name="resourceManagerName">Resource manager name.</param>
		/// <param name="resourceGroupName">Resource group.</param>
		protected internal virtual void ReInitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName) {
			InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValues: true);
		}

		/// <summary>
		/// Initializes localizable values.
		/// </summary>
		/// <param name="storage">Resource storage.</param>
		/// <param name="resourceManagerName">Resource manager name.</param>
		/// <param name="resourceGroupName">Resource group.</param>
		protected internal virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName) {
			InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValues: false);
		}

		/// <summary>
		/// Returns localizable values.
		/// </summary>
		protected internal virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			values.Add(Caption);
		}

		/// <summary>
		/// Load object data from resource dictionary.
		/// </summary>
		protected internal virtual void LoadLocalizableValues() {
			Caption.LoadCultureValues();
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each value is written together with its default, so these writes are paired with the
			// defaults held in the protected fields.
			writer.WriteValue(DataValueTypeUIdPropertyName, DataValueTypeUId, _defaultDataValueTypeUId);
			writer.WriteValue(IsRequiredPropertyName, IsRequired, _defaultIsRequired);
			writer.WriteValue(DefaultValuePropertyName, DefaultValue, _defaultDefaultValue);
		}

		/// <summary>
		/// Copies parameter by copying constructor.
		/// </summary>
		/// <returns>Copy result.</returns>
		public override object Clone() {
			return new PageSchemaParameter(this);
		}

		#endregion
	}

	#endregion
}
