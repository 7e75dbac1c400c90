/*
 * Defines a page schema that owns a tree of page controls, plus parameters, client methods and
 * layout settings, and moves them to and from metadata. The tree is rooted at a top-level control
 * that is built lazily. Loading calls ApplyMetaDataValue once per property key, then
 * CompleteApplyingMetaDataValues re-resolves the parent and loads localized strings; WriteMetaData
 * emits the same keys. The parent page schema is found from its UId, through the manager or from
 * metadata, and cached until the UId changes. AssignParentSchema rebuilds inherited controls,
 * parameters and the events process from a given parent, and every Find method searches from the
 * top-level control down.
 */
namespace Norlelia.UI.WebControls
{
	#region Class: PageSchema

	/// <exclude/>
	[Norlelia.Core.MetaTypeAttribute("{D9E229C1-FCD0-45d9-9B6C-ABD5C827BB5C}")]
	[Norlelia.Core.DesignModeClassAttribute(ResourceManager = "Norlelia.UI.WebControls", UsageType = (Norlelia.Core.DesignModeUsageType)(2))]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "PrimaryDataSourceName", ValuesProvider = "PageSchemaControlProvider", Position = 11, UsageType = (Norlelia.Core.DesignModeUsageType)(4), MetaPropertyName = "T11")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Name", IsRequired = true, ResourceManager = "Norlelia.Core")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Caption", Position = 2, ResourceManager = "Norlelia.Core", ForeignPackageEditMode = (Norlelia.Core.ForeignPackageEditMode)(2))]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Description", Position = 3, ResourceManager = "Norlelia.Core")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "ParentSchemaUId", Position = 4, ValuesProvider = "PageSchemaManagerExceptedUIdValuesProvider", MetaPropertyName = "T2")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Width", FormatType = (Norlelia.Core.DesignModePropertyScriptFormatType)(2), ClientScriptFormat = "{0}.setDesignModeWidth({1});", MetaPropertyName = "T3", Position = 6, DefValue = 500)]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Height", FormatType = (Norlelia.Core.DesignModePropertyScriptFormatType)(2), ClientScriptFormat = "{0}.setDesignModeHeight({1});", Position = 7, DefValue = 300, MetaPropertyName = "T4")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Maximized", Position = 8, DefValue = true, MetaPropertyName = "T5")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "ValidationMessagePanel", Position = 9, MetaPropertyName = "T6")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "UseProfile", DefValue = true, Position = 10, MetaPropertyName = "T7")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "TopLevelControl", MetaPropertyName = "T1", UsageType = (Norlelia.Core.DesignModeUsageType)(1))]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Controls", UsageType = (Norlelia.Core.DesignModeUsageType)(1), MixedCollectionItemTypesProvider = typeof(Norlelia.UI.WebControls.PageSchemaItemTypesProvider))]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "Parameters", UsageType = (Norlelia.Core.DesignModeUsageType)(1), MetaPropertyName = "T9")]
	[Norlelia.Core.DesignModePropertyAttribute(Name = "HelpContextId", Group = "General", UsageType = (Norlelia.Core.DesignModeUsageType)(4), MetaPropertyName = "T10")]
	public class PageSchema : Norlelia.Core.Process.ProcessBasedSchema, Norlelia.Core.ISchemaManagerSchema<PageSchema>
	{
		#region Constants: Private

		// Short keys under which each property is stored in metadata. ApplyMetaDataValue and
		// WriteMetaData must use the same key for a property, or a saved value is not read back.
		private const string TopLevelControlPropertyName = "T1";
		private const string ParentSchemaUIdPropertyName = "T2";
		private const string WidthColumnPropertyName = "T3";
		private const string HeightPropertyName = "T4";
		private const string MaximizedPropertyName = "T5";
		private const string ValidationMessagePanelPropertyName = "T6";
		private const string UseProfilePropertyName = "T7";

		private const string ParametersPropertyName = "T9";

		private const string HelpContextIdPropertyName = "T10";
		private const string PrimaryDataSourceNamePropertyName = "T11";

		#endregion

		#region Fields: Private

		/// <exclude/>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[System.CLSCompliant(false)]
		protected bool _defaultMaximized = false;
		// Root of the control tree. It is built on the first read of TopLevelControl, or cloned
		// from the source in the copy constructor.
		private PageControl _topLevelControl;
		private System.Guid _parentSchemaUId;
		// Tells ParentSchema whether _parentSchema is already resolved, so a null result is cached
		// too. It is cleared whenever ParentSchemaUId is set.
		private bool _isParentSchemaInitialized;
		private PageSchema _parentSchema;
		private readonly PageSchemaManager _pageSchemaManager;
		private bool _maximized;
		// Metadata key for the methods block, which ApplyMetaDataValue reads into Methods.
		private const string MethodsPropertyName = "T8";
		private SchemaClientMethodCollection _clientMethods;
		private PageSchemaParameterCollection _parameters;
		private string _helpContextId;
		private string _primaryDataSourceName;
		// Cache for PrimaryDataSource; setting PrimaryDataSourceName clears it so the next read
		// looks the control up again.
		private Norlelia.UI.WebControls.Controls.DataSource _primaryDataSource;
		// These two fields hold the names passed to the last InitializeLocalizableValues or
		// ReInitializeLocalizableValues call.
		private string _resourceManagerName;
		private string _resourceGroupName;

		/// <exclude/>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[System.CLSCompliant(false)]
		protected int _defaultWidth = 500;

		/// <exclude/>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[System.CLSCompliant(false)]
		protected int _defaultHeight = 300;

		/// <exclude/>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[System.CLSCompliant(false)]
		protected string _defaultValidationMessagePanel = string.Empty;

		/// <exclude/>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[System.CLSCompliant(false)]
		protected bool _defaultUseProfile = true;

		/// <exclude/>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[System.CLSCompliant(false)]
		protected string _defaultHelpContextId = string.Empty;
		// Backing values start at the same numbers as the default fields above (500, 300, empty,
		// true), so a new schema with nothing read from metadata matches its defaults.
		private int _width = 500;
		private int _height = 300;
		private string _validationMessagePanel = string.Empty;
		private bool _useProfile = true;

		#endregion

		#region Constructors: Public

		// Keeps the manager, which the manager-derived properties read. The base class's lazy
		// parent is wired to ParentSchema, so the base resolves the same parent as this class. The
		// caption comes from a resource string.
		public PageSchema(PageSchemaManager pageSchemaManager)
				: base(pageSchemaManager) {
			_pageSchemaManager = pageSchemaManager;
			_parentProcessBasedSchema = new System.Lazy<Norlelia.Core.Process.ProcessBasedSchema>(() => ParentSchema);
			Caption = new Norlelia.Common.LocalizableString(
					"Norlelia.UI.WebControls", "PageSchema.Caption");
		}

		#endregion

		#region Constructors: Protected

		// Copies the parent UId, layout, help id and data source name, clones the control tree and
		// builds a new parameter collection from the source's, then marks the copy initialized.
		// Reading source.TopLevelControl builds the source's tree if it was not built yet.
		protected PageSchema(PageSchema source) : base(source) {
			_pageSchemaManager = source._pageSchemaManager;
			_parentSchemaUId = source._parentSchemaUId;
			// The lazy parent is made anew rather than copied, so it resolves through this copy's
			// own ParentSchema.
			_parentProcessBasedSchema = new System.Lazy<Norlelia.Core.Process.ProcessBasedSchema>(() => ParentSchema);
			_topLevelControl = (Norlelia.UI.WebControls.PageControl)source.TopLevelControl.Clone();
			_height = source._height;
			_width = source._width;
			_maximized = source._maximized;
			IsInitialized = true;
			// A source that never read Parameters has a null collection; the copy then keeps its
			// own null, and Parameters creates an empty one on demand.
			if (source._parameters != null) {
				_parameters = new PageSchemaParameterCollection(source._parameters);
			}
			_helpContextId = source._helpContextId;
			_primaryDataSourceName = source._primaryDataSourceName;
		}

		#endregion

		#region Properties: Public

		// Fixed UId of the base page schema. InitializeProperties assigns it, and when loading
		// from metadata ParentSchema treats a parent with this UId the same as having no parent.
		public static System.Guid BaseSchemaUId {
			get {
				return new System.Guid("{2F55B628-9B95-4c32-A0AC-539EB4A9A8C8}");
			}
		}

		public override Norlelia.Core.IManager Manager {
			get {
				return _pageSchemaManager;
			}
		}

		public override Norlelia.Core.Process.ProcessSchemaManager ProcessSchemaManager {
			get {
				return PageSchemaManager.ProcessSchemaManager;
			}
		}

		public Norlelia.Core.DataValueTypeManager DataValueTypeManager {
			get {
				return PageSchemaManager.DataValueTypeManager;
			}
		}

		// Children of the top-level control, so reading this property builds that control on first
		// use.
		[Norlelia.Core.MetaTypePropertyAttribute("{034EEAC6-D583-4f15-84AA-B1F0863BB6D6}")]
		public System.Web.UI.ControlCollection Controls {
			get {
				return TopLevelControl.Controls;
			}
		}

		// Created on first read with a fixed name and UId and with this schema as parent;
		// InitializeControls then runs once per schema so subclasses can add controls.
		// _topLevelControl is assigned before InitializeControls, so an override that reads
		// TopLevelControl gets the new root instead of recursing.
		public Norlelia.UI.WebControls.PageControl TopLevelControl {
			get {
				if (_topLevelControl == null) {
					_topLevelControl = new Norlelia.UI.WebControls.PageControl() {
						Name = "psdTopLevelControl",
						UId = new System.Guid("{B3FD54FA-11AB-490C-B85E-7A982CDFCF65}"),
						ParentSchema = this
					};
					InitializeControls();
				}
				return _topLevelControl;
			}
		}

		// Setting the UId drops the cached parent, so the next ParentSchema read resolves it
		// again.
		public System.Guid ParentSchemaUId {
			get {
				return _parentSchemaUId;
			}
			set {
				_parentSchemaUId = value;
				_parentSchema = null;
				_isParentSchemaInitialized = false;
			}
		}

		// Resolves once and caches the result, null included. For a schema not loaded from
		// metadata, the manager is asked for an instance by UId. For one loaded from metadata, an
		// empty UId or BaseSchemaUId gives null. Otherwise the parent is loaded from metadata for
		// the current user connection and package, with RealUId passed as the extended schema only
		// when ExtendParent is set.
		public Norlelia.UI.WebControls.PageSchema ParentSchema {
			get {
				if (!_isParentSchemaInitialized) {
					if (!IsSerializedFromMetaData) {
						_parentSchema = PageSchemaManager.FindInstanceByUId(ParentSchemaUId);
					} else if (!Norlelia.Common.GuidUtilities.IsEmpty(ParentSchemaUId) && ParentSchemaUId != BaseSchemaUId) {
						System.Guid extendedSchemaUId = ExtendParent
								? RealUId
								: System.Guid.Empty;
						_parentSchema = PageSchemaManager.GetInstanceFromMetaData(ParentSchemaUId
								, Workspace.UserConnection, PackageUId, extendedSchemaUId);
					} else {
						_parentSchema = null;
					}
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			set {
				// Assigning the schema directly stores its UId (empty for null) and marks it
				// resolved, so no lookup follows.
				_parentSchemaUId = value == null ? System.Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		public Norlelia.UI.WebControls.PageSchemaManager PageSchemaManager {
			get {
				return _pageSchemaManager;
			}
		}

		public virtual Norlelia.UI.WebControls.PageSchemaControlTypeManager PageSchemaControlTypeManager {
			get {
				return PageSchemaManager.PageSchemaControlTypeManager;
			}
		}

		[System.ComponentModel.DefaultValue(500)]
		public int Width {
			get {
				return _width;
			}
			set {
				_width = value;
			}
		}

		[System.ComponentModel.DefaultValue(300)]
		public int Height {
			get {
				return _height;
			}
			set {
				_height = value;
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool Maximized {
			get {
				return _maximized;
			}
			set {
				_maximized = value;
			}
		}

		// Built on first read, after which InitializeClientMethods fills it.
		public SchemaClientMethodCollection ClientMethods {
			get {
				if (_clientMethods == null) {
					_clientMethods = new SchemaClientMethodCollection();
					InitializeClientMethods();
				}
				return _clientMethods;
			}
		}

		public virtual string ValidationMessagePanel {
			get {
				return _validationMessagePanel;
			}
			set {
				_validationMessagePanel = value;
			}
		}

		public bool UseProfile {
			get {
				return _useProfile;
			}
			set {
				_useProfile = value;
			}
		}

		[Norlelia.Core.MetaTypePropertyAttribute("{1BCD34D9-E92E-4E3B-83D5-2CE718537D62}")]
		public Norlelia.UI.WebControls.PageSchemaParameterCollection Parameters {
			get {
				if (_parameters == null) {
					_parameters = new PageSchemaParameterCollection(this);
				}
				return _parameters;
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string HelpContextId {
			get {
				// A null value is replaced by _defaultHelpContextId on the next read, and that
				// value is stored.
				return _helpContextId ?? (_helpContextId = _defaultHelpContextId);
			}
			set {
				_helpContextId = value;
			}
		}

		[System.ComponentModel.DefaultValue("")]
		[System.Web.UI.IDReferenceProperty(typeof(Norlelia.UI.WebControls.Controls.EntityDataSource))]
		public string PrimaryDataSourceName {
			get {
				// Null is normalized to an empty string on read and stored.
				return _primaryDataSourceName ?? (_primaryDataSourceName = string.Empty);
			}
			set {
				_primaryDataSourceName = value;
				_primaryDataSource = null;
			}
		}

		public Norlelia.UI.WebControls.Controls.DataSource PrimaryDataSource {
			get {
				// Searches the control tree by PrimaryDataSourceName and casts the result to
				// DataSource, so a control of another type with that name throws
				// InvalidCastException. A null result is not cached, so the search repeats on each
				// read.
				return _primaryDataSource ?? (_primaryDataSource =
					(Norlelia.UI.WebControls.Controls.DataSource)_topLevelControl.FindPageControlByName(PrimaryDataSourceName, false));
			}
		}

		#endregion

		#region Methods: Private

		// Builds a custom method whose body is an override that calls base with the same name;
		// doubled braces in the format string emit literal braces. For the name OnLoad the body
		// starts with "protected virtual void OnLoad(EventArgs e) {".
		private static Norlelia.Core.SchemaMethod CreateBaseMethod(string name, System.Guid uId, System.Guid argumentId) {
			Norlelia.Core.SchemaMethod def = new Norlelia.Core.SchemaMethod() {
				UId = uId,
				Name = name,
				IsCustom = true
			};
			def.Body = string.Format("protected virtual void {0}(EventArgs e) {{\r\n\t\t\t\tbase.{0}(e);\r\n\t\t\t\t}}", name);
			return def;
		}

		// Returns the smallest index from 1 upward for which prefix plus index names no design
		// item in the tree. With prefix Button and Button1 and Button2 taken, it tries 1 and 2,
		// then returns 3. The number is formatted with the invariant culture.
		private int GenerateItemUniqueNameIndex(string prefix) {
			int count = 0;
			string definedName;
			do {
				count++;
				definedName = prefix + count.ToString(System.Globalization.CultureInfo.InvariantCulture);
			} while (TopLevelControl.FindDesignItemByName(definedName) != null);
			return count;
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeMethods() {
			base.InitializeMethods();
		}

		// Left empty, so the base version does not run for page schemas.
		protected override void InitializeEventsProcessSchema() {
		}

		// Called with the reader on one property. The base handles its keys first, then the switch
		// handles page keys and ignores any others. Nested blocks are entered with ReadInto and
		// left with ReadOut, so the reader is back at this level afterwards.
		protected override void ApplyMetaDataValue(Norlelia.Common.DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case MaximizedPropertyName: {
					Maximized = reader.GetBoolValue();
					break;
				}
				case HeightPropertyName: {
					Height = reader.GetIntValue();
					break;
				}
				case WidthColumnPropertyName: {
					Width = reader.GetIntValue();
					break;
				}
				case ParentSchemaUIdPropertyName: {
					// Writes the field, not the property, so the parent cache is not reset during
					// loading; CompleteApplyingMetaDataValues later applies the UId through the
					// property.
					_parentSchemaUId = reader.GetGuidValue();
					break;
				}
				case ValidationMessagePanelPropertyName: {
					ValidationMessagePanel = reader.GetStringValue();
					break;
				}
				case UseProfilePropertyName: {
					UseProfile = reader.GetBoolValue();
					break;
				}
				case TopLevelControlPropertyName: {
					reader.ReadInto();
					// Reading TopLevelControl here builds the root and runs InitializeControls
					// first; the parent link is set before the tree's metadata is read into it.
					TopLevelControl.ParentSchema = this;
					TopLevelControl.ReadMetaData(reader);
					reader.ReadOut();
					break;
				}
				case ParametersPropertyName: {
					reader.ReadInto();
					Parameters.ReadMetaData(reader);
					reader.ReadOut();
					break;
				}
				case MethodsPropertyName: {
					reader.ReadInto();
					Methods.ReadMetaData(reader);
					reader.ReadOut();
					break;
				}
				case HelpContextIdPropertyName: {
					HelpContextId = reader.GetStringValue();
					break;
				}
				case PrimaryDataSourceNamePropertyName: {
					PrimaryDataSourceName = reader.GetStringValue();
					break;
				}
			}
		}

		// Runs after all values are read. Reassigning ParentSchemaUId through its setter clears
		// any parent cached while loading. The base then initializes localizable values, and
		// LoadLocalizableValues loads them for the schema, parameters, controls and events
		// process.
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			ParentSchemaUId = _parentSchemaUId;
			base.InitializeLocalizableValues();
			LoadLocalizableValues();
		}

		// Gives a fresh schema the base page identity; subclasses can override it to set their own
		// UId and name.
		protected virtual void InitializeProperties() {
			UId = BaseSchemaUId;
			Name = "Page";
		}

		// Hooks for subclasses, empty here. InitializeParameters runs from InitializePrimaryInfo,
		// InitializeControls when the top-level control is first built, and
		// InitializeClientMethods when ClientMethods is first read.
		protected virtual void InitializeParameters() {
		}

		protected virtual void InitializeControls() {
		}

		protected virtual void InitializeClientMethods() {
		}

		// Reattaches the top-level control to this schema, building it first if needed;
		// SetDefInheritance calls it.
		protected void SetControlsDefInheritance(System.Guid schemaUId) {
			TopLevelControl.ParentSchema = this;
		}

		// Marks every client method inherited and not an override. Reading ClientMethods builds
		// the collection and runs InitializeClientMethods if needed.
		protected void SetClientMethodsDefInheritance() {
			foreach (SchemaClientMethod method in ClientMethods) {
				method.IsInherited = true;
				method.IsOverride = false;
			}
		}

		#endregion

		#region Methods: Public

		// Sets identity and parameters before the base's primary initialization runs.
		public override void InitializePrimaryInfo() {
			InitializeProperties();
			InitializeParameters();
			base.InitializePrimaryInfo();
		}

		// Both overrides are empty, so the base versions do not run for page schemas.
		public override void InitializeCreatedInSchemaUId() {
		}

		public override void InitializeModifiedInSchemaUId() {
		}

		public override object Clone() {
			return new PageSchema(this);
		}

		public override void SetDefInheritance() {
			base.SetDefInheritance();
			SetControlsDefInheritance(UId);
		}

		// Writes page keys after the base's, passing each scalar with its default value. The
		// control tree goes in an object block and parameters in a collection block, which
		// ApplyMetaDataValue reads back with ReadInto and ReadOut. Writing reads TopLevelControl
		// and Parameters, so both are created if absent.
		public override void WriteMetaData(Norlelia.Common.DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(MaximizedPropertyName, Maximized, _defaultMaximized);
			writer.WriteValue(WidthColumnPropertyName, Width, _defaultWidth);
			writer.WriteValue(HeightPropertyName, Height, _defaultHeight);
			writer.WriteValue(ParentSchemaUIdPropertyName, ParentSchemaUId, System.Guid.Empty);
			writer.WriteValue(ValidationMessagePanelPropertyName, ValidationMessagePanel, _defaultValidationMessagePanel);
			writer.WriteValue(UseProfilePropertyName, UseProfile, _defaultUseProfile);
			writer.WriteStartObject(TopLevelControlPropertyName);
			TopLevelControl.WriteMetaData(writer);
			writer.WriteFinishObject();
			writer.WriteStartCollection(ParametersPropertyName);
			Parameters.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteValue(HelpContextIdPropertyName, HelpContextId, _defaultHelpContextId);
			writer.WriteValue(PrimaryDataSourceNamePropertyName, PrimaryDataSourceName, string.Empty);
		}

		// Parameters get the group name unchanged. The control tree gets the group joined with
		// "Controls" by ConcatIfNotEmpty, using "." as separator. Both names are then kept in the
		// fields.
		public override void ReInitializeLocalizableValues(string resourceManagerName,string resourceGroupName = null) {
			base.ReInitializeLocalizableValues(resourceManagerName,resourceGroupName);
			Parameters.ReInitializeLocalizableValues(Storage, resourceManagerName,resourceGroupName);
			string controlsResourceGroupName =
					Norlelia.Common.StringUtilities.ConcatIfNotEmpty(new string[]
							{resourceGroupName, "Controls"}, ".");
			TopLevelControl.ReInitializeLocalizableValues(Storage, resourceManagerName,
				controlsResourceGroupName);
			_resourceGroupName = resourceGroupName;
			_resourceManagerName = resourceManagerName;
		}

		// Same steps as ReInitializeLocalizableValues, but calls the Initialize variants on the
		// base, parameters and control tree.
		public override void InitializeLocalizableValues(string resourceManagerName,string resourceGroupName = null) {
			base.InitializeLocalizableValues(resourceManagerName,resourceGroupName);
			Parameters.InitializeLocalizableValues(Storage, resourceManagerName,resourceGroupName);
			string controlsResourceGroupName =
					Norlelia.Common.StringUtilities.ConcatIfNotEmpty(new string[]
							{resourceGroupName, "Controls"}, ".");
			TopLevelControl.InitializeLocalizableValues(Storage, resourceManagerName,
				controlsResourceGroupName);
			_resourceGroupName = resourceGroupName;
			_resourceManagerName = resourceManagerName;
		}

		// Collects from the base, parameters, control tree and, when one exists, the events
		// process; includeInherited goes only to the base and the events process.
		public override void GetLocalizableValues(System.Collections.Generic.ICollection<Norlelia.Common.LocalizableValue> values, bool includeInherited = false) {
			base.GetLocalizableValues(values, includeInherited);
			Parameters.GetLocalizableValues(values);
			TopLevelControl.GetLocalizableValues(values);
			if (EventsProcessSchema != null) {
				EventsProcessSchema.GetLocalizableValues(values, includeInherited);
			}
		}

		// Loads in the same order GetLocalizableValues collects: base, parameters, controls, then
		// the events process if one exists.
		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			Parameters.LoadLocalizableValues();
			TopLevelControl.LoadLocalizableValues();
			if (EventsProcessSchema != null) {
				EventsProcessSchema.LoadLocalizableValues();
			}
		}

		public override void GetMetaItems(System.Collections.Generic.ICollection<Norlelia.Core.IMetaItem> metaItems) {
			base.GetMetaItems(metaItems);
			TopLevelControl.GetMetaItems(metaItems);
			Parameters.GetMetaItems(metaItems);
		}

		// Depth-first pre-order walk that never includes the root; a null root means
		// TopLevelControl. Each match is added before its descendants. For children B (holding C)
		// and D, all of type T, the list is B, C, D.
		public System.Collections.Generic.List<T> GetPageControlsByType<T>(Norlelia.UI.WebControls.PageControl root = null)
				where T : Norlelia.UI.WebControls.PageControl {
			System.Collections.Generic.List<T> result = new System.Collections.Generic.List<T>();
			root = root ?? TopLevelControl;
			foreach (System.Web.UI.Control control in root.Controls) {
				T c = control as T;
				if (c != null) {
					result.Add(c);
				}
				if (control.HasControls()) {
					result.AddRange(GetPageControlsByType<T>(control as Norlelia.UI.WebControls.PageControl));
				}
			}
			return result;
		}

		// The top-level control itself is matched first, otherwise the tree is searched. A null id
		// throws NullReferenceException on the Equals call; the by-name and by-UId variants below
		// follow the same pattern.
		public Norlelia.UI.WebControls.PageControl FindPageControl(string id) {
			return id.Equals(TopLevelControl.ID) ? TopLevelControl
					: TopLevelControl.FindPageControl(id, false);
		}

		public Norlelia.UI.WebControls.PageControl FindPageControlByName(string name) {
			return name.Equals(TopLevelControl.Name) ? TopLevelControl
					: TopLevelControl.FindPageControlByName(name, false);
		}

		public Norlelia.UI.WebControls.PageControl FindPageControlByUId(System.Guid uid) {
			return uid.Equals(TopLevelControl.UId) ? TopLevelControl
					: TopLevelControl.FindPageControlByUId(uid);
		}

		public Norlelia.Core.IDesignItem FindParentDesignItemByUId(System.Guid uId) {
			return TopLevelControl.FindParentDesignItemByUId(uId);
		}

		public Norlelia.Core.IDesignItem FindDesignItem(string id) {
			return TopLevelControl.FindDesignItem(id);
		}

		public Norlelia.Core.IDesignItem FindDesignItemByUId(System.Guid uId) {
			return TopLevelControl.FindDesignItemByUId(uId);
		}

		// Returns null when no control has parentControlId; otherwise it searches inside that
		// control only.
		public Norlelia.Core.IDesignItem FindDesignItem(string parentControlId, string id) {
			Norlelia.UI.WebControls.PageControl parent = FindPageControl(parentControlId);
			return parent == null ? null : parent.FindDesignItem(id);
		}

		public Norlelia.Core.IDesignItem FindDesignItemByName(string parentControlName, string name) {
			Norlelia.UI.WebControls.PageControl parent = FindPageControlByName(parentControlName);
			return parent == null ? null : parent.FindDesignItemByName(name);
		}

		// The prefix is the descriptor's DefNamePrefix, or the web control type's class name when
		// that is empty. With prefix TextEdit and TextEdit1 taken, index 2 is passed to the
		// overload that applies it.
		public void SetUniqueNameAndCaptionForItem(Norlelia.Core.IDesignItem item, Norlelia.UI.WebControls.PageSchemaControlType controlType) {
			Norlelia.Core.DesignModeClassDescriptor descriptor = controlType.CompleteDescriptor;
			string definedNamePrefix = string.IsNullOrEmpty(descriptor.DefNamePrefix)
					? controlType.WebControlType.Name : descriptor.DefNamePrefix;
			int newOption = GenerateItemUniqueNameIndex(definedNamePrefix);
			SetUniqueNameAndCaptionForItem(item, descriptor, newOption);
		}

		// Returns null here; subclasses may return a user control.
		public virtual Norlelia.UI.WebControls.PageSchemaUserControl CreateUserControl() {
			return null;
		}

		// Returns false, with no change, when parentSchema's UId already equals ParentSchemaUId;
		// otherwise true. Inherited controls and parameters are removed first. The parent's
		// parameters are then copied and its controls cloned to the front in the parent's order,
		// so own items follow inherited ones. Settings are copied, the events process is created
		// if missing and rebased, and the parent's localizable strings are cloned in.
		public bool AssignParentSchema(PageSchema parentSchema) {
			if (parentSchema.UId.Equals(ParentSchemaUId)) {
				return false;
			}
			// With ExtendParent set, the schema takes the parent's name and caption.
			if (ExtendParent) {
				Name = parentSchema.Name;
				Caption = parentSchema.Caption;
			}
			IsCreatedInSchemaUIdInitialized = false;
			TopLevelControl.ParentSchema = this;
			int i;
			Norlelia.UI.WebControls.PageControl deducedColumn;
			// The loops run backwards so removing an item does not shift the items still to be
			// visited.
			for (i = Controls.Count - 1; i >= 0; i--) {
				deducedColumn = (Norlelia.UI.WebControls.PageControl)Controls[i];
				if (deducedColumn.IsInherited) {
					Controls.Remove(deducedColumn);
				}
			}
			for (i = Parameters.Count - 1; i >= 0; i--) {
				if (Parameters[i].IsInherited) {
					Parameters.RemoveAt(i);
				}
			}
			// i restarts at 0 so the copies are inserted at the front in the parent's order.
			i = 0;
			foreach (Norlelia.UI.WebControls.PageSchemaParameter sourceParam in parentSchema.Parameters) {
				Norlelia.UI.WebControls.PageSchemaParameter param = new Norlelia.UI.WebControls.PageSchemaParameter(sourceParam);
				param.ParentMetaSchema = this;
				Parameters.Insert(i, param);
				i++;
			}
			i = 0;
			foreach (Norlelia.UI.WebControls.PageControl parentControl in parentSchema.Controls) {
				Norlelia.UI.WebControls.PageControl control = (Norlelia.UI.WebControls.PageControl)parentControl.Clone();
				Controls.AddAt(i, control);
				i++;
			}

			// The UId setter clears the cache; the ParentSchema assignment then stores the object
			// and marks it resolved, so no lookup follows.
			ParentSchemaUId = parentSchema.UId;
			ParentSchema = parentSchema;
			Maximized = parentSchema.Maximized;
			Height = parentSchema.Height;
			Width = parentSchema.Width;
			HelpContextId = parentSchema.HelpContextId;
			PrimaryDataSourceName = parentSchema.PrimaryDataSourceName;
			ValidationMessagePanel = parentSchema.ValidationMessagePanel;
			// A schema without an events process gets an embedded one built from the default
			// embedded schema and named after this schema plus "EventsProcess". It is then rebased
			// on the parent's process.
			if (EventsProcessSchema == null) {
				var defEmbeddedProcessSchema = ProcessSchemaManager.DefEmbeddedProcessSchema;
				EventsProcessSchema = new Norlelia.Core.Process.EmbeddedProcessSchema(defEmbeddedProcessSchema) {
					OwnerSchema = this,
					UId = System.Guid.NewGuid(),
					Name = this.Name + "EventsProcess",
					ParentSchema = ProcessSchemaManager.DefSchema,
					Caption = new Norlelia.Common.LocalizableString("Norlelia.Core",
					"ProcessSchema.Caption")
				};
			}
			{
				EventsProcessSchema.AssignParentSchema(parentSchema.EventsProcessSchema);
			}
			// The parent's strings are added as clones, and existing entries are kept.
			foreach (Norlelia.Core.SchemaLocalizableString value in parentSchema.LocalizableStrings) {
				LocalizableStrings.Add(value.Clone() as Norlelia.Core.SchemaLocalizableString);
			}
			return true;
		}

		// Returns the name of a non-inherited control in this schema that clashes with control or
		// any of its descendants, or empty if there is none. A clash with an inherited control
		// returns empty at once, so children not yet checked are skipped. Children are visited
		// only when control is a container.
		public string CheckPageControlUniqueName(Norlelia.UI.WebControls.PageControl control) {
			Norlelia.UI.WebControls.PageControl item = FindPageControlByName(control.Name);
			if (item != null) {
				return item.IsInherited ? string.Empty : item.Name;
			}
			if (control.IsContainer) {
				foreach (Norlelia.UI.WebControls.PageControl childControl in control.Controls) {
					string returnValue = CheckPageControlUniqueName(childControl);
					if (!string.IsNullOrEmpty(returnValue)) {
						return returnValue;
					}
				}
			}
			return string.Empty;
		}

		#endregion
	}

	#endregion
}
