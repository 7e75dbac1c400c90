/*
 * Base class for ASP.NET design-mode controls that edit a metadata schema of type T. It binds
 * three virtual data sources whose IDs are kept in ViewState. The settings source holds one row of
 * designer settings. The schema source gets a fixed tree column structure that is built once. The
 * property source shows one object's properties and Ajax events. On Init it wires the
 * SettingChanged Ajax event and fills the settings row from the user's profile. The client then
 * writes edits back through OnSettingChanged, and OnPreRender copies changed columns into Settings
 * and saves the profile only when a value really differed. Class descriptors from the resolver
 * decide which columns exist and which properties turn read-only for foreign-package or inherited
 * items.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Web;
	using System.Web.UI;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Profiles;
	using Norlelia.Core.Packages;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// T is the schema being edited. TDesignerSettings needs a parameterless constructor because
	/// Settings creates it on first use and the profile manager then fills that same instance.
	/// </summary>
	public abstract class SchemaDesignModeManager<T, TDesignerSettings> : Observable
		where T : Schema
		where TDesignerSettings : BaseDesignerSettings, new()
	{
		#region Constants: private:
		
		private const string IsForeignPackageViewStateItemName = "IsForeignPackage";
		
		#endregion
		
		#region Fields: private

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _isSchemaDataSourceDefStructureInitialized;

		private DesignModeClassDescriptor _designItemDescriptor;
		private TDesignerSettings _settings;
		[Browsable(false)]
		private VirtualDataSource _settingsDataSource;
		[Browsable(false)]
		private VirtualDataSource _schemaDataSource;
		[Browsable(false)]
		private VirtualDataSource _propertyDataSource;
		private SchemaDesignModeManagerAjaxEvents _ajaxEvents;

		#endregion
		
		#region Constructors: protected
		
		protected SchemaDesignModeManager()
		{
			// Only the parameterless constructor adds this entry; the copying constructor just
			// passes the source to the base.
			StringLists.Add("Norlelia.UI.WebControls.SchemaDesignModeManager");
		}
		
		protected SchemaDesignModeManager(SchemaDesignModeManager<T, TDesignerSettings> source)
			: base(source) {
		}
		
		#endregion

		#region Properties: protected
		
		protected DesignModeClassDescriptor DesignItemDescriptor {
			get {
				// Resolved once and cached for the control's lifetime. This descriptor for T
				// allows child and undefined usage, unlike GetClassDescriptor(type, item), which
				// uses AllowDenyExtending.
				if (_designItemDescriptor == null) {
					_designItemDescriptor = AppConnection.DesignModeClassResolver.ResolveClass(typeof(T), DesignModeItemKind.MetaDataEntity,
						DesignModeUsageType.AllowChild | DesignModeUsageType.AllowUndefined);

				}
				return _designItemDescriptor;
			}
		}
		
		#endregion
		
		#region Properties: public

		public virtual bool UseForeignPackageEditMode {
			get {
				// With the default false, GetIsMetaItemCreatedInForeignPackage is always false, so
				// package ownership never limits property editing unless a subclass overrides
				// this.
				return false;
			}
		}

		public bool IsSchemaCreatedInForeignPackage {
			get {
                // The result is cached in ViewState, so the package lookup runs only while that
                // entry is empty. Schema must be assigned before the first read, because
                // Schema.PackageUId is read when the cache is empty.
                object isForeignPackage = ViewState[IsForeignPackageViewStateItemName];
                if(isForeignPackage == null){
                    isForeignPackage = WorkspaceUtilities.GetIsPackageForeignByUId(UserConnection, Schema.PackageUId);
			        ViewState[IsForeignPackageViewStateItemName] = isForeignPackage;
                }
			    return Convert.ToBoolean(isForeignPackage);
            }
		}

		public bool UseExtendParentEditMode {
			// Not kept in ViewState, so it must be set on each request.
			// SpecifyUseExtendParentProperty passes it to values providers while descriptors are
			// resolved.
			get;
			set;
		}

		public TDesignerSettings Settings {
			get {
				// Created with default values on first access. LoadSettings applies the saved
				// profile onto this instance, and OnPreRender saves the same instance back.
				return _settings ?? (_settings = new TDesignerSettings());
			}
		}

		[Browsable(false)]
		public T Schema {
			get;
			set;
		}

		[IDReferenceProperty(typeof(VirtualDataSource)), DefaultValue("")]
		public string SettingsDataSourceId {
			get {
				// A missing ViewState entry reads as an empty string, which matches the
				// DefaultValue("") attribute.
				var id = ViewState["SettingsDataSourceId"];
				if (id != null) {
					return (string)id;
				} else {
					return string.Empty;
				}
			}
			set {
				ViewState["SettingsDataSourceId"] = value;
			}
		}

		public VirtualDataSource SettingsDataSource {
			get {
				// A found control is cached in the field. When Page is null, or FindControl finds
				// nothing, null is returned and not cached, so a later read searches again.
				if (_settingsDataSource != null) {
					return _settingsDataSource;
				}
				if (Page != null) {
					_settingsDataSource = Page.FindControl<VirtualDataSource>(SettingsDataSourceId);
				}
				return _settingsDataSource;
			}
			set {
				_settingsDataSource = value;
			}
		}

		[IDReferenceProperty(typeof(VirtualDataSource)), DefaultValue("")]
		public string SchemaDataSourceId {
			get {
				var id = ViewState["SchemaDataSourceId"];
				if (id != null) {
					return (string)id;
				} else {
					return string.Empty;
				}
			}
			set {
				ViewState["SchemaDataSourceId"] = value;
			}
		}

		public VirtualDataSource SchemaDataSource {
			get {
				// Same lazy lookup and caching as SettingsDataSource, keyed by SchemaDataSourceId.
				if (_schemaDataSource != null) {
					return _schemaDataSource;
				}
				if (Page != null) {
					_schemaDataSource = Page.FindControl<VirtualDataSource>(SchemaDataSourceId);
				}
				return _schemaDataSource;
			}
			set {
				_schemaDataSource = value;
			}
		}

		[IDReferenceProperty(typeof(VirtualDataSource)), DefaultValue("")]
		public string PropertyDataSourceId {
			get {
				var id = ViewState["PropertyDataSourceId"];
				if (id != null) {
					return (string)id;
				} else {
					return string.Empty;
				}
			}
			set {
				ViewState["PropertyDataSourceId"] = value;
			}
		}

		public string ManagerName {
			get {
				// Throws when Schema is null. WriteInitialConfig reads this, so Schema must be set
				// before config is written.
				return Schema.Manager.Name;
			}
		}

		public VirtualDataSource PropertyDataSource {
			get {
				if (_propertyDataSource != null) {
					return _propertyDataSource;
				}
				if (Page != null) {
					_propertyDataSource = Page.FindControl<VirtualDataSource>(PropertyDataSourceId);
				}
				return _propertyDataSource;
			}
			set {
				_propertyDataSource = value;
			}
		}

		[
		PersistenceMode(PersistenceMode.InnerProperty),
		ViewStateMember()
		]
		public SchemaDesignModeManagerAjaxEvents AjaxEvents {
			get {
				// Built once with this control as owner. If view-state tracking has already
				// started, the new collection starts tracking too, so changes made after creation
				// still reach view state.
				if (_ajaxEvents == null) {
					_ajaxEvents = new SchemaDesignModeManagerAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
		}

		#endregion
		
		#region Events: public
		
		public delegate void SettingsChangedEventHandler(object sender, SettingEventArgs e);

        public event SettingsChangedEventHandler OnSettingsChanged;

		public event EventHandler<SchemaChangedEventArgs> SchemaChanged;
		
		#endregion
		#region Methods: protected
		
		protected virtual void OnSchemaChanged(SchemaChangedEventArgs e)
		{
			// The flag blocks reentry: a handler that causes another schema change during
			// SchemaChanged gets no nested event. The finally block clears the flag even when a
			// handler throws.
			if ((SchemaChanged == null) || _isInSchemaChanged) {
				return;
			}
			_isInSchemaChanged = true;
			try {
				SchemaChanged(this, e);
			} finally {
				_isInSchemaChanged = false;
			}
		}		   
		
		public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
		
		protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			// Unlike the schema-change raisers, this one has no reentry guard, so nested selection
			// changes raise nested events.
			if ((SelectionChanged == null)) {
				return;
			}
			SelectionChanged(this, e);
		}
		
		public event EventHandler<SchemaChangedCanceledEventArgs> SchemaChangedCanceled;
		
		protected virtual void OnSchemaChangedCanceled(SchemaChangedCanceledEventArgs e)
		{
			if ((SchemaChangedCanceled == null) || _isInSchemaChangedCanceled) {
				return;
			}
			_isInSchemaChangedCanceled = true;
			try {
				SchemaChangedCanceled(this, e);
			} finally {
				_isInSchemaChangedCanceled = false;
			}
		}
		
		private bool _isInSchemaChanged;
		private bool _isInSchemaChangedCanceled;
		
		public bool IsInSchemaChanged {
			get {
				return _isInSchemaChanged;
			}
		}

		public bool IsInSchemaChangedCanceled {
			get {
				return _isInSchemaChangedCanceled;
			}
		}

		private void FillPropertyDataSourceLookupColumn(Entity row, DesignModePropertyDescriptor property, object sourceObject, object value) {
			// With a null value the column gets null and an empty display text. Otherwise the
			// values provider converts the raw property value into the stored value and its
			// display text, and that replaces value.
			string displayValue = string.Empty;
			if (value != null) {
				var propertyType = property.PropertyInfo.PropertyType;
				property.ValuesProvider.SerializeValue(UserConnection, sourceObject, propertyType, value, out value, out displayValue);
			}
			var column = row.Schema.Columns.FindByName(property.Name);
			row.SetColumnBothValues(column, value, displayValue);
		}

		private void SpecifyUseExtendParentProperty(DesignModePropertyDescriptor property) {
			if (property.ValuesProvider == null) {
				return;
			}
			// Only this provider type gets UseExtendParent. The value is the text of
			// bool.ToString(), "True" or "False".
			if (property.ValuesProvider is DesignModeSchemaManagerExceptedUIdValuesProvider) {
				var dictionary = property.ValuesProvider.ExtraParameters;
				dictionary["UseExtendParent"] = UseExtendParentEditMode.ToString();
			}
		}


		protected override void OnPreRender(EventArgs e) {
			// args is created before ApplySettings, which fills ChangedSettings. The profile is
			// saved, and OnSettingsChanged raised with Settings as sender, only when at least one
			// setting differed.
			var args = new SettingEventArgs();
			base.OnPreRender(e);
			var needProfileSaving = ApplySettings(ref args);
			if (needProfileSaving) {
				UserConnection.ProfileManager.SaveProfile(UserConnection, Settings);
				if (OnSettingsChanged != null) {
					OnSettingsChanged(Settings, args);
				}
			}
		}

		protected override void OnInit(EventArgs e) {
			// The SettingChanged handler is attached first, then LoadSettings fills the settings
			// source from the profile. Both steps need UserConnection and a resolvable
			// SettingsDataSource already at Init.
			base.OnInit(e);
			InitializeInternalAjaxEvents();
			LoadSettings();
		}

		protected virtual void InitializeSchemaDataSourcePrimaryColumn() {
			var defStructure = SchemaDataSource.DefStructure;
			// UId is the key of schema tree rows and is held as text, not as a Guid column.
			defStructure.PrimaryColumnName = "UId";
			var manager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var column = new DataSourceStructureColumn {
				Name = "UId",
				ValueColumnName = "UId",
				DataValueType = manager.GetInstanceByName("Text"),
				Caption = "Идентификатор",
				IsVisible = false
			};
			defStructure.AddColumn(column);
		}

		protected virtual void InitializeSchemaDataSourcePrimaryDisplayColumn() {
			var defStructure = SchemaDataSource.DefStructure;
			defStructure.PrimaryDisplayColumnName = "Name";
			var manager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var column = new DataSourceStructureColumn {
				Name = "Name",
				ValueColumnName = "Name",
				DataValueType = manager.GetInstanceByName("Text"),
				Caption = "Имя",
				IsVisible = false
			};
			defStructure.AddColumn(column);
		}

		protected virtual void InitializeSchemaDataSourceHierarchicalColumn() {
			var defStructure = SchemaDataSource.DefStructure;
			// ParentId makes the structure hierarchical: each row refers to its parent's UId
			// through this text column.
			defStructure.HierarchicalColumnName = "ParentId";
			var manager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var column = new DataSourceStructureColumn {
				Name = "ParentId",
				ValueColumnName = "ParentId",
				DataValueType = manager.GetInstanceByName("Text"),
				IsVisible = false,
				Caption = "Родитель"
			};
			defStructure.AddColumn(column);
		}

		protected virtual void InitializeSchemaDataSourceCanMoveColumn() {
			var defStructure = SchemaDataSource.DefStructure;
			var manager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var column = new DataSourceStructureColumn {
				Name = "CanMove",
				ValueColumnName = "CanMove",
				DataValueType = manager.GetInstanceByName("Boolean"),
				IsVisible = false,
				Caption = "Разрешить перемещение"
			};
			defStructure.AddColumn(column);
		}

		protected virtual void InitializeSchemaDataSourceColumns() {
			// The call order fixes the column order: UId, Name, ParentId, CanMove, then Caption,
			// NodeType and TypeName. Caption is the only column added here without IsVisible =
			// false.
			InitializeSchemaDataSourcePrimaryColumn();
			InitializeSchemaDataSourcePrimaryDisplayColumn();
			InitializeSchemaDataSourceHierarchicalColumn();
			InitializeSchemaDataSourceCanMoveColumn();
			var defStructure = SchemaDataSource.DefStructure;
			var manager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var column = new DataSourceStructureColumn {
				Name = "Caption",
				ValueColumnName = "Caption",
				DataValueType = manager.GetInstanceByName("Text"),
				Caption = "Подпись"
			};
			defStructure.AddColumn(column);
			var nodeTypeColumn = new DataSourceStructureColumn {
				Name = "NodeType",
				ValueColumnName = "NodeType",
				DataValueType = manager.GetInstanceByName("Text"),
				IsVisible = false,
				Caption = "Тип"
			};
			defStructure.AddColumn(nodeTypeColumn);
			var typeNameColumn = new DataSourceStructureColumn {
				Name = "TypeName",
				ValueColumnName = "TypeName",
				DataValueType = manager.GetInstanceByName("Text"),
				Caption = "Тип",
				IsVisible = false
			};
			defStructure.AddColumn(typeNameColumn);
		}

		protected void InitializeSchemaDataSourceDefStructure() {
			// Stops the same columns from being added twice. The flag is set only after every
			// column is added.
			if (_isSchemaDataSourceDefStructureInitialized) {
				return;
			}
			InitializeSchemaDataSourceColumns();
			_isSchemaDataSourceDefStructureInitialized = true;
		}

		protected virtual void InitializeInternalAjaxEvents() {
			// Registers changedSettingsList so that OnSettingChanged finds it in ExtraParameters
			// when the client raises the event.
			AjaxEvents.SettingChanged.Event += OnSettingChanged;
			AjaxEvents.SettingChanged.ExtraParameters.Add(new Parameter("changedSettingsList", "changedSettingsList",
				ParameterMode.Raw));
		}

		protected virtual void OnSettingChanged(object sender, AjaxEventArgs e) {
			// Works on the single row built by FillSettingsDataSource, so the settings source must
			// already be filled when this event arrives.
			var row = SettingsDataSource.Rows[0];
			// Each element carries column and value. Trim('\"') strips surrounding quotes, so a
			// value sent as "\"Name\"" is read as Name.
			var changedSettingsList  = (JArray)Json.Deserialize(e.ExtraParameters["changedSettingsList"]);
			for (int i = 0; i < changedSettingsList.Count; i++) {
				var column = changedSettingsList[i].Value<string>("column").Trim('\"');
				var value = changedSettingsList[i].Value<string>("value").Trim('\"');

				// Only two column names are recognised, and any other entry in the list is
				// ignored. Values are parsed case-insensitively, and a name that is not in the
				// enum makes Enum.Parse throw.
				if (string.CompareOrdinal(column, "StructureCaptionMode") == 0) {
					var structureCaptionMode = (DesigneModeManagerStructureCaptionMode)Enum.Parse(typeof(DesigneModeManagerStructureCaptionMode), value, true);
					row.SetColumnValue("StructureCaptionModeId", structureCaptionMode);
				}
				if (string.CompareOrdinal(column, "DefaultSaveAction") == 0) {
					var defaultSaveAction = (DesigneModeManagerSaveAction)Enum.Parse(typeof(DesigneModeManagerSaveAction), value, true);
					// DefaultSaveAction writes the enum to DefaultSaveActionId and its localized
					// text to DefaultSaveActionName, so the lookup shows a caption.
					row.SetColumnValue(column + "Id", defaultSaveAction);
					row.SetColumnValue(column + "Name", EnumUtilities.ToLocalizedString(defaultSaveAction));
				}
			}
			// The columns changed on this row are what ApplySettings reads later, in OnPreRender.
			SettingsDataSource.Update(row);
			// The client callback receives settingName and settingValue JSON-encoded, with empty
			// strings when the request lacks them.
			ScriptManager.AddScript("{0}.onSettingChangedResponse({1}, {2});", ClientID,
				Json.Serialize(e.ExtraParameters["settingName"] ?? string.Empty),
				Json.Serialize(e.ExtraParameters["settingValue"] ?? string.Empty));
		}

		protected virtual void LoadSettings() {
			// The profile is applied before values are copied, so the settings row shows saved
			// values and not defaults.
			UserConnection.ProfileManager.ApplyProfile(UserConnection, Settings);
			DesignModeClassDescriptor classDescriptor;
			var type = Settings.GetType();
			// A null item returns the resolver's descriptor without any read-only adjustment.
			classDescriptor = GetClassDescriptor(type, null);
			LoadSettingsValues(Settings, classDescriptor);
		}

		protected virtual bool ApplySettings(ref SettingEventArgs args) {
			var result = false;
			// Each changed column value is parsed and compared with Settings, and only a real
			// difference is recorded. A column edited back to its current setting does not cause a
			// profile save.
			foreach (var row in SettingsDataSource.Rows) {
				foreach (var columnValue in row.GetChangedColumnValues()) {
					if (string.CompareOrdinal(columnValue.Name, "StructureCaptionModeId") == 0) {
						var structureCaptionMode = (DesigneModeManagerStructureCaptionMode)
							Enum.Parse(typeof(DesigneModeManagerStructureCaptionMode), columnValue.Value.ToString(), true);
						if (Settings.StructureCaptionMode != structureCaptionMode) {
							Settings.StructureCaptionMode = structureCaptionMode;
							result = true;
							// ChangedSettings is keyed by the column name with its Id suffix, for
							// example StructureCaptionModeId, and holds the parsed enum.
							args.ChangedSettings.Add(columnValue.Name, structureCaptionMode);
						}
					}
					if (string.CompareOrdinal(columnValue.Name, "DefaultSaveActionId") == 0) {
						var defaultSaveAction = (DesigneModeManagerSaveAction)
							Enum.Parse(typeof(DesigneModeManagerSaveAction), columnValue.Value.ToString(), true);
						if (Settings.DefaultSaveAction != defaultSaveAction) {
							Settings.DefaultSaveAction = defaultSaveAction;
							result = true;
							args.ChangedSettings.Add(columnValue.Name, defaultSaveAction);
						}
					}
				}
			}

			return result;
		}

		protected virtual bool OnGetPropertyChildrenDescriptors(Type extendedPropertyType, DesignModePropertyDescriptor descriptor) {
			// For a LocalizableString property, one string child is added per culture in
			// GeneralResourceStorage.Cultures, named by the culture name (for example en-US). Each
			// child copies the parent's view name and read-only flag. The method returns true only
			// when it added children.
			if (extendedPropertyType == typeof(LocalizableString)) {
				foreach (CultureInfo cultureInfo in GeneralResourceStorage.Cultures) {
					DesignModePropertyDescriptor propertyDescriptor = new DesignModePropertyDescriptor(
						descriptor.PropertyInfo, descriptor) {
							Name = cultureInfo.Name,
							PropertyType = PropertyType.String,
							ViewName = descriptor.ViewName,
							DefValue = string.Empty,
							IsReadOnly = descriptor.IsReadOnly
						};
					descriptor.Properties.Add(propertyDescriptor);
				}
				return true;
			}
			return false;
		}

		protected virtual bool OnGetExtendedDefValue(Type extendedPropertyType, ref object value) {
			// A Color default becomes its 32-bit ARGB integer. For example, opaque white
			// (0xFFFFFFFF) gives -1.
			if (extendedPropertyType == typeof(Color) && value != null) {
				var color = (Color)value;
				value = color.ToArgb();
				return true;
			}
			return false;
		}

		protected virtual void SetSettingsDataSourceStructure(DesignModeClassDescriptor descriptor,
			IEnumerable<string> skipPropertiesNames)
		{
			var defStructure = SettingsDataSource.DefStructure;
			// The columns are cleared first, so a repeated load rebuilds the structure instead of
			// appending duplicates.
			defStructure.Columns.Clear();
			var valueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var column = new DataSourceStructureColumn {
				Name = "UId",
				DataValueType = valueTypeManager.GetInstanceByName("Guid"),
				Caption = "Идентификатор",
				IsVisible = false
			};
			// The hidden Guid UId column is both the key and the display column, because a
			// settings row has no caption.
			defStructure.AddColumn(column);
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.Properties) {
				if (GetIsPropertyNameInSkipped(propertyDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				// A property with a values provider becomes a lookup column. Any other property
				// gets a data type mapped from its CLR property type.
				if (propertyDescriptor.ValuesProvider != null) {
					AddPropertyLookupColumn(defStructure, propertyDescriptor, valueTypeManager);
				} else {
					var valueType = valueTypeManager.GetDataValueTypeByValueType(propertyDescriptor.PropertyInfo.PropertyType);
					var propertyColumn = new DataSourceStructureColumn {
						Name = propertyDescriptor.Name,
						DataValueType = valueType,
						Caption = new LocalizableString(propertyDescriptor.Caption)
					};
					defStructure.AddColumn(propertyColumn);
				}
			}
			defStructure.PrimaryColumnName = "UId";
			defStructure.PrimaryDisplayColumnName = "UId";
		}

		protected virtual void SetPropertyDataSourceStructure(DesignModeClassDescriptor descriptor,
			IEnumerable<string> skipPropertiesNames)
		{
			var defStructure = PropertyDataSource.DefStructure;
			defStructure.Columns.Clear();
			var valueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.Properties) {
				if (GetIsPropertyNameInSkipped(propertyDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				if (propertyDescriptor.ValuesProvider != null) {
					AddPropertyLookupColumn(defStructure, propertyDescriptor, valueTypeManager);
				} else {
					var valueType = valueTypeManager.GetDataValueTypeByValueType(propertyDescriptor.PropertyInfo.PropertyType);
					var propertyColumn = new DataSourceStructureColumn {
						Name = propertyDescriptor.Name,
						DataValueType = valueType,
						Caption = propertyDescriptor.Caption
					};
					defStructure.AddColumn(propertyColumn);
				}
			}
			// UId is added only when no property has supplied it already. Property rows take the
			// source object's own UId when it has one.
			if (defStructure.Columns.FindByName("UId") == null) {
				var column = new DataSourceStructureColumn {
					Name = "UId",
					DataValueType = valueTypeManager.GetInstanceByName("Guid"),
					Caption = "Идентификатор",
					IsVisible = false
				};
				defStructure.AddColumn(column);
			}
			var textDataValueType = valueTypeManager.GetInstanceByName("Text");
			var booleanDataValueType = valueTypeManager.GetInstanceByName("Boolean");
			// Each Ajax event adds three columns: the event name as text for the handler name,
			// plus name_Handled and name_ShowLoadMask as booleans. For example, Click yields
			// Click, Click_Handled and Click_ShowLoadMask.
			foreach (DesignModeEventDescriptor propertyDescriptor in descriptor.Events) {
				if (GetIsPropertyNameInSkipped(propertyDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				var propertyColumn = new DataSourceStructureColumn {
					Name = propertyDescriptor.Name,
					DataValueType = textDataValueType,
					Caption = propertyDescriptor.Caption
				};
				defStructure.AddColumn(propertyColumn);
				propertyColumn = new DataSourceStructureColumn {
					Name = propertyDescriptor.Name + "_Handled",
					DataValueType = booleanDataValueType,
					Caption = propertyDescriptor.Caption
				};
				defStructure.AddColumn(propertyColumn);
				propertyColumn = new DataSourceStructureColumn {
					Name = propertyDescriptor.Name + "_ShowLoadMask",
					DataValueType = booleanDataValueType,
					Caption = propertyDescriptor.Caption
				};
				defStructure.AddColumn(propertyColumn);
			}
			defStructure.PrimaryColumnName = "UId";
			defStructure.PrimaryDisplayColumnName = "Caption";
			PropertyDataSource.Schema = null;
		}

		protected virtual void FillPropertyDataSource(object sourceObject, DesignModeClassDescriptor descriptor,
			IEnumerable<string> skipPropertiesNames)
		{
			// The structure is rebuilt before CreateRow, so the row's entity schema already has
			// every column filled below.
			SetPropertyDataSourceStructure(descriptor, skipPropertiesNames);
			var row = PropertyDataSource.CreateRow();
			object guidValue;
			// An object without a UId property gets a new Guid on every load, so its row key
			// changes between loads.
			if (!ReflectionUtilities.TryGetPropertyValue(sourceObject, "UId", out guidValue)) {
				guidValue = Guid.NewGuid();
			}
			row.SetColumnValue("UId", guidValue);
			foreach (var propertyDescriptor in descriptor.Properties) {
				if (GetIsPropertyNameInSkipped(propertyDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				var value = ReflectionUtilities.ForceGetValue(propertyDescriptor.PropertyInfo, sourceObject);
				if (propertyDescriptor.ValuesProvider != null) {
					FillPropertyDataSourceLookupColumn(row, propertyDescriptor, sourceObject, value);
					// After the lookup value is set, the structure column is pointed at the row's
					// own value and display column names, so both parts of the lookup bind.
					var entitySchemaColumn = row.Schema.Columns.GetByName(propertyDescriptor.Name);
					var dataSourceStructureColumn = PropertyDataSource.CurrentStructure.Columns.GetByName(propertyDescriptor.Name);
					dataSourceStructureColumn.DisplayColumnName = entitySchemaColumn.DisplayColumnValueName;
					dataSourceStructureColumn.ValueColumnName = entitySchemaColumn.ColumnValueName;
				} else {
					row.SetColumnValue(propertyDescriptor.Name, value);
				}
			}
			// The event columns are filled before the row is added, so LoadRows sees a complete
			// row.
			UpdatePropertyDataSourceEventsStructure(sourceObject, descriptor, skipPropertiesNames, row);
			PropertyDataSource.Add(row);
			PropertyDataSource.LoadRows();
		}

		protected virtual void UpdatePropertyDataSourceEventsStructure(object sourceObject, DesignModeClassDescriptor descriptor,
			IEnumerable<string> skipPropertiesNames, Entity row) {
			foreach (var propertyDescriptor in descriptor.Events) {
				if (GetIsPropertyNameInSkipped(propertyDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				// An object without a ComponentAjaxEvents AjaxEvents property, or without a
				// matching event, leaves that event's three columns unset.
				var ajaxEvents = ReflectionUtilities.GetPropertyValue(sourceObject, "AjaxEvents") as ComponentAjaxEvents;
				if (ajaxEvents == null) {
					continue;
				}
				var componentAjaxEvent = ReflectionUtilities.GetPropertyValue(ajaxEvents,
					propertyDescriptor.Name) as ComponentAjaxEvent;
				if (componentAjaxEvent == null) {
					continue;
				}
				var eventValue = string.Empty;
				// A handled event shows a handler name made of the object's Name plus the event
				// name, for example Button1 and Click give Button1Click. An unhandled event gets
				// an empty string.
				if (componentAjaxEvent.IsProcessEventHandler) {
					eventValue = ReflectionUtilities.GetPropertyValue(sourceObject, "Name").ToString()
						+ propertyDescriptor.Name;
				}
				row.SetColumnValue(propertyDescriptor.Name, eventValue);
				// Both flags are stored as JSON text, true or false, and not as raw booleans.
				row.SetColumnValue(propertyDescriptor.Name + "_Handled", Json.Serialize(componentAjaxEvent.IsProcessEventHandler));
				row.SetColumnValue(propertyDescriptor.Name + "_ShowLoadMask", Json.Serialize(componentAjaxEvent.ShowLoadMask));
			}
		}

		protected virtual void FillSettingsDataSource(object sourceObject, DesignModeClassDescriptor descriptor,
			IEnumerable<string> skipPropertiesNames)
		{
			SetSettingsDataSourceStructure(descriptor, skipPropertiesNames);
			var row = SettingsDataSource.CreateRow();
			// A settings row always gets a fresh UId, because the settings object's own identifier
			// is never read.
			row.SetColumnValue("UId", Guid.NewGuid());
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.Properties) {
				if (GetIsPropertyNameInSkipped(propertyDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				var value = ReflectionUtilities.ForceGetValue(propertyDescriptor.PropertyInfo, sourceObject);
				if (propertyDescriptor.ValuesProvider != null) {
					FillPropertyDataSourceLookupColumn(row, propertyDescriptor, sourceObject, value);
				} else {
					row.SetColumnValue(propertyDescriptor.Name, value);
				}
			}
			SettingsDataSource.Add(row);
			SettingsDataSource.LoadRows();
		}

		protected virtual void SetUniqueNameAndCaptionForItem<TItemType>(TItemType item, MetaItemCollection<TItemType> items)
			where TItemType : MetaItem
		{
			// Delegates to Schema, so Schema must be set before items are added.
			Schema.SetUniqueNameAndCaptionForItem(item, items);
		}

		protected bool GetIsPropertyNameInSkipped(string name, IEnumerable<string> skipPropertiesNames) {
			// The match is ordinal and case-sensitive. A null list skips nothing.
			if (skipPropertiesNames != null) {
				foreach (var propertyName in skipPropertiesNames) {
					if (string.CompareOrdinal(propertyName, name) == 0) {
						return true;
					}
				}
			}
			return false;
		}

		protected HttpPostedFile GetPostedFile() {
			HttpPostedFile file = null;
			// Returns the first upload with content, in the key order of Request.Files. Empty
			// uploads are passed over, and null means no file had content.
			foreach (string key in Page.Request.Files.Keys) {
				var uploadedFile = Page.Request.Files[key];
				if (uploadedFile.ContentLength > 0) {
					file = uploadedFile;
					break;
				}
			}
			return file;
		}

		protected void AddPropertyLookupColumn(DataSourceStructure dataSourceStructure, DesignModePropertyDescriptor property,
			DataValueTypeManager dataValueTypeManager) {
			// Every lookup column refers to SysBaseLookup through SystemEntitySchemaManager,
			// whatever the property's values provider.
			var column = new DataSourceStructureColumn {
				Name = property.Name,
				Caption = new LocalizableString(property.Caption),
				DataValueType = dataValueTypeManager.GetInstanceByName("Lookup"),
				ReferenceSchemaName = "SysBaseLookup",
				EntitySchemaManagerName = "SystemEntitySchemaManager"
			};
			dataSourceStructure.AddColumn(column);
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// Each data source ID is written through a converter to the client ID, with
			// string.Empty given as the default-value argument.
			writer.WriteValue("settingsDataSource", new ToClientIdJsonConverter(),
				SettingsDataSourceId, string.Empty, ConfigOwner);
			writer.WriteValue("schemaDataSource", new ToClientIdJsonConverter(),
				SchemaDataSourceId, string.Empty, ConfigOwner);
			writer.WriteValue("propertyDataSource", new ToClientIdJsonConverter(),
				PropertyDataSourceId, string.Empty, ConfigOwner);
			// Reads ManagerName, which throws when Schema is null.
			writer.WriteValue("managerName", ManagerName);
		}

		public void LoadSettingsValues(object sourceObject, DesignModeClassDescriptor descriptor) {
			SettingsDataSource.Clear();
			// Every inner property of the descriptor is skipped both when the columns are built
			// and when the row is filled.
			var skipPropertiesNames = new List<string>();
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.InnerProperties) {
				skipPropertiesNames.Add(propertyDescriptor.Name);
			}
			FillSettingsDataSource(sourceObject, descriptor, skipPropertiesNames);
		}

		public void LoadPropertyValues(object sourceObject, DesignModeClassDescriptor descriptor) {
			PropertyDataSource.Clear();
			var skipPropertiesNames = new List<string>();
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.InnerProperties) {
				skipPropertiesNames.Add(propertyDescriptor.Name);
			}
			FillPropertyDataSource(sourceObject, descriptor, skipPropertiesNames);
		}

		public DesignModeClassDescriptor GetClassDescriptor(Type type, IMetaItem item) {
			return GetClassDescriptor(type, DesignModeUsageType.AllowDenyExtending, item);
		}

		public virtual DesignModeClassDescriptor GetClassDescriptor(Type type, DesignModeUsageType usageType, IMetaItem item) {
			// The two callbacks add per-culture children for LocalizableString and turn Color
			// defaults into integers while the resolver builds the descriptor.
			var resolver = AppConnection.DesignModeClassResolver;
			var descriptor = resolver.ResolveClass(type, AppConnection.Workspace, DesignModeItemKind.MetaDataEntity, usageType,
				OnGetPropertyChildrenDescriptors, OnGetExtendedDefValue);
			if (item == null) {
				return descriptor;
			}
			var isMetaItemCreatedInForeignPackage = GetIsMetaItemCreatedInForeignPackage(item);
			// An item counts as extended from another schema when it records a non-empty
			// creating-schema UId that differs from the UId of the schema being edited.
			var isMetaItemExtendedFromAnother = !item.CreatedInSchemaUId.IsEmpty()
				&& item.CreatedInSchemaUId != Schema.UId;
			foreach (var propertyDescriptor in descriptor.Properties) {
				var allowEdit = true;
				// These rules only tighten editing. A foreign item keeps a property editable only
				// when AllowEdit is set, an inherited item also needs AllowEditInherited, and an
				// already read-only property stays read-only. For example, a foreign, inherited
				// item with AllowEdit set but AllowEditInherited false is read-only.
				if (isMetaItemCreatedInForeignPackage) {
					allowEdit = (propertyDescriptor.ForeignPackageEditMode & ForeignPackageEditMode.AllowEdit)
						== ForeignPackageEditMode.AllowEdit;
				}
				if (isMetaItemExtendedFromAnother) {
					allowEdit = allowEdit && propertyDescriptor.AllowEditInherited;
				}
				if (!propertyDescriptor.IsReadOnly) {
					propertyDescriptor.IsReadOnly = !allowEdit;
				}
				SpecifyUseExtendParentProperty(propertyDescriptor);
			}
			// DenyExtending is limited to AllowChild usage after the adjustment loop, whatever the
			// resolver returned for it.
			var denyUseExtendingProperty = descriptor.Properties.FindByName("DenyExtending");
			if (denyUseExtendingProperty != null) {
				denyUseExtendingProperty.UsageType = DesignModeUsageType.AllowChild;
			}
			return descriptor;
		}

		public virtual void Initialize()
		{
			// Skipped on Ajax requests, so the schemaUId config and the client data-changed
			// handler are set only on full page loads.
			if (Ext.IsAjaxRequest) {
				return;
			}
			if (Schema != null) {
				// The UId is wrapped in quotes so the client reads it as a string.
				CustomConfig.Add(new ConfigItem("schemaUId", "\"" + Schema.UId + "\""));
			}
			// Needs a resolvable SettingsDataSource. The client handler receives the changed row
			// and column name.
			SettingsDataSource.AjaxEvents.DataChanged.OnClientEvent = ClientID + ".onSettingDataSourceDataChanged(row, columnName);";
		}

		public void SelectItem(string parentId, string itemId)
		{
			// Json.Serialize turns each ID into a JavaScript string literal, so a null ID becomes
			// null in the script.
			ScriptManager.AddScript("{0}.selectItem({1},{2});", ClientID, Json.Serialize(parentId), Json.Serialize(itemId));
		}

		public void CancelPropertyChange(Guid itemUId, string propertyName, string oldPropertyValue)
		{
			// A null property name or old value is sent as an empty string.
			ScriptManager.AddScript("{0}.cancelPropertyChange({1}, {2}, {3});", ClientID, Json.Serialize(itemUId.ToString()),
				Json.Serialize(propertyName ?? string.Empty), Json.Serialize(oldPropertyValue ?? string.Empty));
		}

		#endregion

		#region Methods: public

		public bool GetIsMetaItemCreatedInForeignPackage(IMetaItem item) {
			// True only when the manager enables foreign-package edit mode and the schema's
			// package is foreign.
			return UseForeignPackageEditMode && IsSchemaCreatedInForeignPackage;
		}

		public bool GetCanMoveItem(ForeignPackageEditMode foreignPackageEditMode)
		{
			// Moving is allowed in schemas from the user's own packages. In a foreign-package
			// schema it is allowed only when the given mode includes AllowAddChild.
			return !IsSchemaCreatedInForeignPackage || ((foreignPackageEditMode & ForeignPackageEditMode.AllowAddChild)
				== ForeignPackageEditMode.AllowAddChild);
		}

		#endregion
	}
}
