/*
 * Provides a server-side web control for entering an amount in a base currency and in a chosen
 * current currency, together with the rate between them. The chosen currency id, rate, both
 * amounts, four bound column ids and four edit-enabled flags are kept in ViewState. Each one falls
 * back to a protected default field when ViewState has no entry. Metadata readers and writers move
 * the settings in and out under short keys, and WriteInitialConfig sends them to the client. On
 * postback, LoadPostData parses a JSON field to refresh the values. Currency objects are resolved
 * lazily through an application-level cache, with the database as the fallback. The currency list
 * is emitted to the client at most once per request.
 */
namespace Norlelia.UI.WebControls.Controls
{
    using System;
    using System.Web.UI;
    using System.IO;
    using System.Web.UI.WebControls;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using Newtonsoft.Json;
    using Norlelia.UI.WebControls.Utilities;
    using Norlelia.Core;
    using Norlelia.Common;
    using Norlelia.Common.Json;
    using Norlelia.Services;
    using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Store;
	using System.Diagnostics.CodeAnalysis;
	using Norlelia.Core.DB;

    #region Class: MultiCurrencyEdit

	/// <summary>
	/// Элемент интерфейса - поле ввода суммы в нескольких валютах.
	/// </summary>
	[DesignModeProperty(Name = "Enabled", Position = 11, UsageType = DesignModeUsageType.ReadOnly)]
	[DesignModeProperty(Name = "CaptionPosition", Position = 6, UsageType = DesignModeUsageType.ReadOnly, DefValue = CaptionPosition.Left)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", Position = 7, UsageType = DesignModeUsageType.ReadOnly)]
	[DesignModeProperty(Name = "Width", DefValue = "300")]
	[DesignModeProperty(Name = "CurrentCurrency", Position = 15, UsageType = DesignModeUsageType.NoReadWrite)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.NoReadWrite, MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeClass(DefProperty = "Caption", UsageType = DesignModeUsageType.ReadOnly)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.ReadOnlyData, ForeignPackageEditMode = ForeignPackageEditMode.InOwnerPackage)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.ReadOnly, Position = 3)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 4, UsageType = DesignModeUsageType.ReadOnly)]
	[DesignModeProperty(Name = "AlignedByCaption", Position = 8, UsageType = DesignModeUsageType.ReadOnly)]
	[DesignModeProperty(Name = "Margins", Position = 9, UsageType = DesignModeUsageType.ReadOnly)]
	[DesignModeProperty(Name = "Hidden", Position = 12, UsageType = DesignModeUsageType.ReadOnly)]
	[DesignModeProperty(Name = "Required", Position = 13, UsageType = DesignModeUsageType.ReadOnlyData)]
	[DesignModeProperty(Name = "AllowEmpty", Position = 14, UsageType = DesignModeUsageType.NoReadWrite)]
	[DesignModeProperty(Name = "DataSource", Position = 17, Group = DesignModeGroup.Data, UsageType = DesignModeUsageType.ReadOnlyData, DefValue = "")]
	[DesignModeProperty(Name = "ColumnUId", Position = 18, UsageType = DesignModeUsageType.NoReadWrite)]
	[DesignModeProperty(Name = "CurrentCurrencyUIdColumnUId", Position = 19, UsageType = DesignModeUsageType.ReadOnlyData,
		DefValue = DesignModeEditorConstants.EmptyGuid, Group = DesignModeGroup.Data, MetaPropertyName = CurrentCurrencyUIdColumnUIdPropertyName,
		ValuesProvider = DesignModeEditorConstants.DataSourceStructureColumnNamesProviderName, FormatType = DesignModePropertyScriptFormatType.Guid)]
	[DesignModeProperty(Name = "RateColumnUId", Position = 20, UsageType = DesignModeUsageType.ReadOnlyData,
		DefValue = DesignModeEditorConstants.EmptyGuid, Group = DesignModeGroup.Data, MetaPropertyName = RateColumnUIdPropertyName,
		ValuesProvider = DesignModeEditorConstants.DataSourceStructureColumnNamesProviderName, FormatType = DesignModePropertyScriptFormatType.Guid)]
	[DesignModeProperty(Name = "CurrentCurrencyValueColumnUId", Position = 21, UsageType = DesignModeUsageType.ReadOnlyData,
		DefValue = DesignModeEditorConstants.EmptyGuid, Group = DesignModeGroup.Data, MetaPropertyName = CurrentCurrencyValueColumnUIdPropertyName,
		ValuesProvider = DesignModeEditorConstants.DataSourceStructureColumnNamesProviderName, FormatType = DesignModePropertyScriptFormatType.Guid)]
	[DesignModeProperty(Name = "BaseCurrencyValueColumnUId", Position = 22, UsageType = DesignModeUsageType.ReadOnlyData,
		DefValue = DesignModeEditorConstants.EmptyGuid, Group = DesignModeGroup.Data, MetaPropertyName = BaseCurrencyValueColumnUIdPropertyName,
		ValuesProvider = DesignModeEditorConstants.DataSourceStructureColumnNamesProviderName, FormatType = DesignModePropertyScriptFormatType.Guid)]
	[DesignModeProperty(Name = "CurrentCurrencyEditEnabled", Position = 23, Group = DesignModeGroup.Behaviour,
		UsageType = DesignModeUsageType.ReadOnly, MetaPropertyName = CurrentCurrencyEditEnabledPropertyName)]
	[DesignModeProperty(Name = "CurrentCurrencyRateEditEnabled", Position = 24, Group = DesignModeGroup.Behaviour,
		UsageType = DesignModeUsageType.ReadOnly, MetaPropertyName = CurrentCurrencyRateEditEnabledPropertyName)]
	[DesignModeProperty(Name = "CurrentCurrencyValueEditEnabled", Position = 25, Group = DesignModeGroup.Behaviour,
		UsageType = DesignModeUsageType.ReadOnly, MetaPropertyName = CurrentCurrencyValueEditEnabledPropertyName)]
	[DesignModeProperty(Name = "BaseCurrencyValueEditEnabled", Position = 26, Group = DesignModeGroup.Behaviour,
		UsageType = DesignModeUsageType.ReadOnly, MetaPropertyName = BaseCurrencyValueEditEnabledPropertyName)]
	[InstanceOf(ClassName = "Norlelia.MultiCurrencyEdit")]
    public class MultiCurrencyEdit: CompositeLayoutControl
    {
        
		#region Constants: Private

		// Keys that identify each property in serialized metadata; ApplyMetaDataValue matches on
		// them when reading and WriteMetaData uses the same constants when writing, so changing a
		// value breaks reading previously stored metadata.
		private const string CurrentCurrencyUIdPropertyName = "GX1";
		private const string CurrentCurrencyUIdColumnUIdPropertyName = "GX3";
		private const string CurrentCurrencyValueColumnUIdPropertyName = "GX4";
		private const string RateColumnUIdPropertyName = "GX5";
		private const string BaseCurrencyValueColumnUIdPropertyName = "GX6";
		private const string AjaxEventsPropertyName = "GX7";
		private const string CurrentCurrencyEditEnabledPropertyName = "GX8";
		private const string CurrentCurrencyRateEditEnabledPropertyName = "GX9";
		private const string BaseCurrencyValueEditEnabledPropertyName = "GX10";
		private const string CurrentCurrencyValueEditEnabledPropertyName = "GX11";

		#endregion

		#region Fields: Protected

		// Returned by the matching ViewState-backed property when ViewState holds no entry, and
		// compared against in the copy constructor and the writers.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected decimal _defaultBaseCurrencyValue = 0;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected decimal _defaultCurrentCurrencyValue = 0;

		#endregion

		#region Fields: Private

		// Backing field for AjaxEvents; stays null until the getter first creates it or the copy
		// constructor assigns a copy.
		private MultiCurrencyEditAjaxEvents _ajaxEvents;
        
		// Set once BaseCurrencyUId has consulted system settings, even if the result was
		// Guid.Empty, so the settings lookup runs at most once per instance.
		private bool _isBaseCurrencyUIdInitialized;
		private Guid _baseCurrencyUId;
		// Set only when GetCurrency returned a non-null currency; a null result leaves it false,
		// so the lookup is retried on the next access.
		private bool _isBaseCurrencyInitialized;
		private Currency _baseCurrency;
		// Same retry rule as the base currency pair: only a non-null lookup result is remembered.
		private bool _isCurrentCurrencyInitialized;
		private Currency _currentCurrency;

		#endregion

		// The four edit-enabled defaults all start as true, so an unset flag reads as editable.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultCurrentCurrencyEditEnabled = true;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultCurrentCurrencyValueEditEnabled = true;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultCurrentCurrencyRateEditEnabled = true;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultBaseCurrencyValueEditEnabled = true;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultCurrentCurrencyUId = Guid.Empty;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultCurrentCurrencyUIdColumnUId = Guid.Empty;
		// A rate of 1 is the fallback when ViewState holds no rate.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected decimal _defaultRate = 1;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultRateColumnUId = Guid.Empty;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultBaseCurrencyValueColumnUId = Guid.Empty;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultCurrentCurrencyValueColumnUId = Guid.Empty;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultBaseCurrencyUId = Guid.Empty;


		#region Constructors: Public

		// Sets only the default width; every value property reads its default field until
		// something writes to ViewState.
		public MultiCurrencyEdit()
        {
            InitializeDefaultProperties();
        }
        
        // Copies only values that differ from this instance's defaults, so the clone's ViewState
        // gets no entries for defaulted values. The lazily resolved currency caches are not
        // copied, and the clone looks them up again on first use.
        public MultiCurrencyEdit(MultiCurrencyEdit source) : base(source)
        {
            InitializeDefaultProperties();
            // Example: with source.CurrentCurrencyUId equal to Guid.Empty (the default), no
            // ViewState entry is written and the clone reads the default through the getter.
            if (_defaultCurrentCurrencyUId != source.CurrentCurrencyUId) {
				CurrentCurrencyUId = source.CurrentCurrencyUId;
			}
			if (_defaultRate != source.Rate) {
				Rate = source.Rate;
			}
			if (_defaultBaseCurrencyValue != source.BaseCurrencyValue) {
				BaseCurrencyValue = source.BaseCurrencyValue;
			}
			if (_defaultCurrentCurrencyValue != source.CurrentCurrencyValue) {
				CurrentCurrencyValue = source.CurrentCurrencyValue;
			}
			// The four column ids are compared with the inherited _defaultColumnUId, the same
			// default their getters fall back to.
			if (_defaultColumnUId != source.CurrentCurrencyUIdColumnUId) {
				CurrentCurrencyUIdColumnUId = source.CurrentCurrencyUIdColumnUId;
			}
			if (_defaultColumnUId != source.CurrentCurrencyValueColumnUId) {
				CurrentCurrencyValueColumnUId = source.CurrentCurrencyValueColumnUId;
			}
			if (_defaultColumnUId != source.RateColumnUId) {
				RateColumnUId = source.RateColumnUId;
			}
			if (_defaultColumnUId != source.BaseCurrencyValueColumnUId) {
				BaseCurrencyValueColumnUId = source.BaseCurrencyValueColumnUId;
			}
			if (_defaultCurrentCurrencyEditEnabled != source.CurrentCurrencyEditEnabled) {
				CurrentCurrencyEditEnabled = source.CurrentCurrencyEditEnabled;
			}
			if (_defaultCurrentCurrencyRateEditEnabled != source.CurrentCurrencyRateEditEnabled) {
				CurrentCurrencyRateEditEnabled =
					source.CurrentCurrencyRateEditEnabled;
			}
			if (_defaultBaseCurrencyValueEditEnabled != source.BaseCurrencyValueEditEnabled) {
				BaseCurrencyValueEditEnabled =
					source.BaseCurrencyValueEditEnabled;
			}
			if (_defaultCurrentCurrencyValueEditEnabled != source.CurrentCurrencyValueEditEnabled) {
				CurrentCurrencyValueEditEnabled =
					source.CurrentCurrencyValueEditEnabled;
			}
			// Reads the source's field, not its property, so a source whose AjaxEvents was never
			// touched does not get one created; the copy goes through the private setter, which
			// re-parents it to this control.
			if (source._ajaxEvents != null) {
				AjaxEvents = new MultiCurrencyEditAjaxEvents(source._ajaxEvents);
			}
		}
        
		#endregion
        
        #region Properties: Private

        // Stored in UserConnection.RequestData rather than on the control, so every control
        // sharing that request data sees the same flag; a missing entry reads as false.
        private bool IsCurrenciesClientScriptRegistered {
			get {
				object value = UserConnection.RequestData[
					"IsCurrenciesClientScriptRegistered"];
				return ((value == null) ? false : (bool) value);
			}
			set {
				UserConnection.RequestData[
					"IsCurrenciesClientScriptRegistered"] = value;
			}
		}

		#endregion
        #region Properties: Public
        
        // Type name this control reports for its client-side counterpart.
        public override string XTypeName
        {
            get { return "multicurrencyedit"; }
        }
        
		#region Events

		/// <summary>
		/// Обработчики асинхронных событий на сервере.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		[Description("Server-side Ajax EventHandlers")]
		[NotifyParentProperty(true)]
		public virtual MultiCurrencyEditAjaxEvents AjaxEvents
		{
			// Creates the handlers on first access. If ViewState tracking has already started, the
			// new object starts tracking too, so later changes to it are included in saved state.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new MultiCurrencyEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor; it re-points the assigned handlers at this control and
			// starts tracking when the control already tracks, as the getter does.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}
		
		#endregion
		
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public Guid CurrentCurrencyUId {
			// Falls back to _defaultCurrentCurrencyUId when ViewState has no entry; assigning any
			// value, even the default, creates an entry.
			get {
				return ((ViewState["CurrentCurrencyUId"] == null) ?
					_defaultCurrentCurrencyUId : ((Guid) ViewState["CurrentCurrencyUId"]));
			}
			set {
				ViewState["CurrentCurrencyUId"] = value;
			}
		}
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public decimal Rate {
			// Falls back to _defaultRate (1) when unset.
			get {
				return ((ViewState["Rate"] == null) ?
					_defaultRate : ((decimal) ViewState["Rate"]));
			}
			set {
				ViewState["Rate"] = value;
			}
		}
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public decimal BaseCurrencyValue {
			get {
				return ((ViewState["BaseCurrencyValue"] == null) ?
					_defaultBaseCurrencyValue : ((decimal) ViewState["BaseCurrencyValue"]));
			}
			set {
				ViewState["BaseCurrencyValue"] = value;
			}
		}
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]		
		public decimal CurrentCurrencyValue {
			get {
				return ((ViewState["CurrentCurrencyValue"] == null) ?
					_defaultCurrentCurrencyValue : ((decimal) ViewState["CurrentCurrencyValue"]));
			}
			set {
				ViewState["CurrentCurrencyValue"] = value;
			}
		}

		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public Guid BaseCurrencyUId {
			// Reads the PrimaryCurrency system setting on first access and caches it in the
			// instance. A missing setting gives _defaultBaseCurrencyUId; a setting whose text is
			// not a GUID makes the Guid constructor throw FormatException, and the initialized
			// flag is then not set.
			get {
				if (!_isBaseCurrencyUIdInitialized) {
					object primaryCurrencyId;
					SysSettings.TryGetValue(UserConnection, "PrimaryCurrency",
						out primaryCurrencyId);
					_baseCurrencyUId = (primaryCurrencyId == null ? _defaultBaseCurrencyUId
						: new Guid(primaryCurrencyId.ToString()));
					_isBaseCurrencyUIdInitialized = true;
				}
				return _baseCurrencyUId;
			}
		}
        // Resolves the currency for BaseCurrencyUId through GetCurrency. A null result is not
        // cached, so with an empty base id every access calls GetCurrency again, which returns
        // null straight away.
        public Currency BaseCurrency {
			get {
				if (_isBaseCurrencyInitialized) {
					return _baseCurrency;
				} else {
					_baseCurrency = GetCurrency(BaseCurrencyUId);
					if (_baseCurrency != null) {
						_isBaseCurrencyInitialized = true;
					}
					return _baseCurrency;
				}
			}
		}
        // Resolved from CurrentCurrencyUId on first successful lookup. A later change to
        // CurrentCurrencyUId does not refresh the cached object once it has been set.
        public Currency CurrentCurrency {
			get {
				if (_isCurrentCurrencyInitialized) {
					return _currentCurrency;
				} else {
					_currentCurrency = GetCurrency(CurrentCurrencyUId);
					if (_currentCurrency != null) {
						_isCurrentCurrencyInitialized = true;
					}
					return _currentCurrency;
				}
			}
        }
        
		[DefaultValue(typeof(Guid), DesignModeEditorConstants.EmptyGuid)]
		public Guid CurrentCurrencyUIdColumnUId {
			// Bound column ids fall back to the inherited _defaultColumnUId when no ViewState
			// entry exists.
			get {
				return ((ViewState["CurrentCurrencyUIdColumnUId"] == null) ?
					_defaultColumnUId : ((Guid) ViewState["CurrentCurrencyUIdColumnUId"]));
			}
			set {
				ViewState["CurrentCurrencyUIdColumnUId"] = value;
			}
		}
		[DefaultValue(typeof(Guid), DesignModeEditorConstants.EmptyGuid)]
		public Guid CurrentCurrencyValueColumnUId {
			get {
				return ((ViewState["CurrentCurrencyValueColumnUId"] == null) ?
					_defaultColumnUId : ((Guid) ViewState["CurrentCurrencyValueColumnUId"]));
			}
			set {
				ViewState["CurrentCurrencyValueColumnUId"] = value;
			}
		}
		[DefaultValue(typeof(Guid), DesignModeEditorConstants.EmptyGuid)]
		public Guid RateColumnUId {
			get {
				return ((ViewState["RateColumnUId"] == null) ?
					_defaultColumnUId : ((Guid) ViewState["RateColumnUId"]));
			}
			set {
				ViewState["RateColumnUId"] = value;
			}
		}
		[DefaultValue(typeof(Guid), DesignModeEditorConstants.EmptyGuid)]
		public Guid BaseCurrencyValueColumnUId {
			get {
				return ((ViewState["BaseCurrencyValueColumnUId"] == null) ?
					_defaultColumnUId : ((Guid) ViewState["BaseCurrencyValueColumnUId"]));
			}
			set {
				ViewState["BaseCurrencyValueColumnUId"] = value;
			}
		}
		[DefaultValue(true)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public bool CurrentCurrencyEditEnabled {
			// The four edit-enabled flags follow the same pattern, each with its own default
			// field.
			get {
				return ((ViewState["CurrentCurrencyEditEnabled"] == null) ?
					_defaultCurrentCurrencyEditEnabled : ((bool) ViewState["CurrentCurrencyEditEnabled"]));
			}
			set {
				ViewState["CurrentCurrencyEditEnabled"] = value;
			}
		}
		[DefaultValue(true)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public bool CurrentCurrencyValueEditEnabled {
			get {
				return ((ViewState["CurrentCurrencyValueEditEnabled"] == null) ?
					_defaultCurrentCurrencyValueEditEnabled : ((bool) ViewState["CurrentCurrencyValueEditEnabled"]));
			}
			set {
				ViewState["CurrentCurrencyValueEditEnabled"] = value;
			}
		}
		[DefaultValue(true)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public bool CurrentCurrencyRateEditEnabled {
			get {
				return ((ViewState["CurrentCurrencyRateEditEnabled"] == null) ?
					_defaultCurrentCurrencyRateEditEnabled : ((bool) ViewState["CurrentCurrencyRateEditEnabled"]));
			}
			set {
				ViewState["CurrentCurrencyRateEditEnabled"] = value;
			}
		}
		[DefaultValue(true)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public bool BaseCurrencyValueEditEnabled {
			get {
				return ((ViewState["BaseCurrencyValueEditEnabled"] == null) ?
					_defaultBaseCurrencyValueEditEnabled : ((bool) ViewState["BaseCurrencyValueEditEnabled"]));
			}
			set {
				ViewState["BaseCurrencyValueEditEnabled"] = value;
			}
		}
        #endregion
        #region Methods: Private

        // Returns null for Guid.Empty without touching the cache or database. Otherwise it checks
        // the application-level cache under "Currency" plus the id, then loads the Currency entity
        // from the database. A found row is turned into a Currency object and cached; a missing
        // schema or a missing row returns null and caches nothing, so the next call queries again.
        private Currency GetCurrency(Guid currencyUId) {
			if (currencyUId.Equals(
					Guid.Empty)) {
				return null;
			}
			// Application-level cache, so an entry stored here is shared across users and
			// requests, not only this control.
			ICacheStore cache = Norlelia.Core.Store.Store.Cache[CacheLevel.Application].WithLocalCaching(
				"Currency");
			// Example: an id with text 0f…1 gives the key "Currency0f…1", using Guid's default
			// formatting.
			string key = "Currency" + currencyUId;
			if (cache[key] != null) {
				return cache[key] as Currency;
			}
			EntitySchema currencySchema = UserConnection.EntitySchemaManager.FindInstanceByName("Currency");
			if (currencySchema == null) {
				return null;
			}
			Entity currency = currencySchema.CreateEntity(UserConnection);
			if (currency.FetchFromDB(currencyUId, true)) {
				Currency currencyObject;
				// The boolean column's text ("True" or "False") is later parsed by name with
				// Enum.Parse, so the conversion depends on SymbolPositions having members with
				// exactly those names; otherwise Enum.Parse throws ArgumentException.
				string symbolPosition = currency.GetTypedColumnValue<bool>("CurrecySymbolPosition").ToString();
				// Caption and ShortName are both taken from the ShortName column.
				currencyObject = new Currency {
					UId = (Guid) currency.GetColumnValue("Id"),
					Caption = currency.GetColumnValue("ShortName").ToString(),
					Code = currency.GetColumnValue("Code").ToString(),
					Symbol = currency.GetColumnValue("Symbol").ToString(),
					ShortName = currency.GetColumnValue("ShortName").ToString(),
					SymbolPosition = (SymbolPositions) Enum.Parse(typeof(SymbolPositions), symbolPosition)
				};
				// Only successfully loaded currencies are stored.
				cache[key] = currencyObject;
				return currencyObject;
			}
			return null;
		}
        
		// Matches the Width design-mode default of 300; both constructors call it, and the copy
		// constructor calls it after base(source).
		private void InitializeDefaultProperties() {
			_defaultWidth = new Unit(300d, UnitType.Pixel);
		}
        
        #endregion
        #region Methods: Protected

		// Registers the script that loads the full currency list on the client. Ajax requests are
		// skipped, and the request-wide flag keeps a page with several of these controls from
		// registering the script more than once. Example: with two controls on a page, the first
		// registers the script and sets the flag, and the second sees the flag and skips. The flag
		// is set only when the currency string is non-empty, so an empty list lets the next
		// control try again.
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (!(Ext.IsAjaxRequest || IsCurrenciesClientScriptRegistered)) {
				string currenciesStr = Currency.GetCurrencies(UserConnection);
				if (!string.IsNullOrEmpty(currenciesStr)) {
					string loadCurrenciesScript = "Norlelia.CurrenciesStorage.loadCurrencies(" + currenciesStr + ");";
					ScriptManager.RegisterBeforeClientInitScript(loadCurrenciesScript);
					IsCurrenciesClientScriptRegistered = true;
				}
			}
		}
        
        // Adds three raw extra parameters to the Change event, named after the client values
        // newValue, oldValue and propertyName. Accessing AjaxEvents here creates the handlers if
        // no metadata supplied them.
        protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			var parameters = AjaxEvents.Change.ExtraParameters;
			// Each name is used both as the parameter's name and as its value in Raw mode.
			string[] propertyNames = {"newValue", "oldValue", "propertyName"};
			foreach (string name in propertyNames) {
				parameters.Add(new Parameter(name, name, ParameterMode.Raw));
			}
		}

		// Reads the posted JSON from the form field named ClientID + "_Value" and assigns the
		// known properties found in it. Unknown property names are skipped, and an empty or
		// missing field returns false without changing anything. A non-empty field returns true
		// even if no value actually changed, which by the standard postback contract makes ASP.NET
		// call RaisePostDataChangedEvent.
		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			string postValue = postCollection[this.ClientID + "_Value"];
			if (!string.IsNullOrEmpty(postValue)) {
				try {
					// The assignments below happen between Suspend and Resume; the finally block
					// ensures Resume runs even when parsing throws, for example when
					// Convert.ToDecimal gets text it cannot parse.
					ViewState.Suspend();
					// The posted text is HTML-decoded before parsing.
					postValue = ControlUtilities.HtmlDecode(postValue);
					using (StringReader reader = new StringReader(postValue)) {
						using (JsonReader jsonReader = new JsonTextReader(reader)) {
							// Scans the whole token stream rather than a fixed shape. On each
							// property name it reads the next token and treats that token's value
							// as the property's value.
							while (jsonReader.Read()) {
								if (jsonReader.TokenType == JsonToken.PropertyName) {
									string propertyName = jsonReader.Value.ToString();
									jsonReader.Read();
									switch (propertyName) {
									// A null currency id falls back to the default instead of
									// going through the Guid constructor.
									case "currentCurrencyUId":
										var currentCurrencyId = jsonReader.Value;
										CurrentCurrencyUId = (currentCurrencyId == null) ? _defaultCurrentCurrencyUId
											: new Guid(currentCurrencyId.ToString());
										break;
									case "rate":
										// Convert.ToDecimal(string) parses with the current
										// culture's number format.
										Rate = Convert.ToDecimal(jsonReader.Value.ToString());
										break;
									case "baseCurrencyValue":
										BaseCurrencyValue = Convert.ToDecimal(jsonReader.Value.ToString());
										break;
									case "currentCurrencyValue":
										CurrentCurrencyValue = Convert.ToDecimal(jsonReader.Value.ToString());
										break;
									}
								}
							}
						}
					}
				} finally {
					ViewState.Resume();
				}
				return true;
			}
			return false;
		}

        // The base class handles its own keys first; the switch then assigns only this control's
        // keys and ignores any other name.
        protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string propertyName = reader.CurrentName;
			switch (propertyName) {
				case CurrentCurrencyUIdPropertyName:
					CurrentCurrencyUId = reader.GetGuidValue();
					break;
				case CurrentCurrencyUIdColumnUIdPropertyName:
					CurrentCurrencyUIdColumnUId = reader.GetGuidValue();
					break;
				case CurrentCurrencyValueColumnUIdPropertyName:
					CurrentCurrencyValueColumnUId = reader.GetGuidValue();
					break;
				case RateColumnUIdPropertyName:
					RateColumnUId = reader.GetGuidValue();
					break;
				case BaseCurrencyValueColumnUIdPropertyName:
					BaseCurrencyValueColumnUId = reader.GetGuidValue();
					break;
				case CurrentCurrencyEditEnabledPropertyName:
					CurrentCurrencyEditEnabled = reader.GetBoolValue();
					break;
				case CurrentCurrencyRateEditEnabledPropertyName:
					CurrentCurrencyRateEditEnabled = reader.GetBoolValue();
					break;
				case BaseCurrencyValueEditEnabledPropertyName:
					BaseCurrencyValueEditEnabled = reader.GetBoolValue();
					break;
				case CurrentCurrencyValueEditEnabledPropertyName:
					CurrentCurrencyValueEditEnabled = reader.GetBoolValue();
					break;
				// The handlers are a nested object: ReadInto steps into it, AjaxEvents reads its
				// contents, and ReadOut returns to the outer level. This mirrors WriteStartObject
				// and WriteFinishObject in WriteMetaData.
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		// Adds no behavior of its own beyond the base class.
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

        #endregion

        #region Methods: Public

        // Writes the client configuration. The amounts and the currency id go under a "value"
        // object, the four edit flags under "itemsEditRights", and the base currency id and the
        // four column ids at the top level. Each call passes the value together with its default.
        public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			var guidConverter = new GuidJsonConverter();
			writer.WriteStartObject("value");
				// Guids go through GuidJsonConverter; decimals and bools use the writer's own
				// overloads.
				writer.WriteValue("currentCurrencyUId", guidConverter,
					CurrentCurrencyUId, _defaultCurrentCurrencyUId);
				writer.WriteValue("rate", Rate, _defaultRate);
				writer.WriteValue("baseCurrencyValue",BaseCurrencyValue, _defaultBaseCurrencyValue);
				writer.WriteValue("currentCurrencyValue",CurrentCurrencyValue, _defaultCurrentCurrencyValue);
			writer.WriteFinishObject();
			writer.WriteStartObject("itemsEditRights");
				// The current-currency edit flag is written under the client key
				// "currentCurrencySymbol".
				writer.WriteValue("currentCurrencySymbol", CurrentCurrencyEditEnabled,
					_defaultCurrentCurrencyEditEnabled);
				writer.WriteValue("currentCurrencyValue", CurrentCurrencyValueEditEnabled,
					_defaultCurrentCurrencyValueEditEnabled);
				writer.WriteValue("currentCurrencyRate", CurrentCurrencyRateEditEnabled,
					_defaultCurrentCurrencyRateEditEnabled);
				writer.WriteValue("baseCurrencyValue", BaseCurrencyValueEditEnabled, _defaultBaseCurrencyValueEditEnabled);
			writer.WriteFinishObject();
			// Reading BaseCurrencyUId here triggers the one-time system settings lookup if nothing
			// has read it earlier.
			writer.WriteValue("baseCurrencyUId", guidConverter,
					BaseCurrencyUId, _defaultBaseCurrencyUId);
			writer.WriteValue("currentCurrencyUIdColumnUId", guidConverter,
					CurrentCurrencyUIdColumnUId, _defaultCurrentCurrencyUIdColumnUId);
			writer.WriteValue("currentCurrencyValueColumnUId", guidConverter,
					CurrentCurrencyValueColumnUId, _defaultCurrentCurrencyValueColumnUId);
			writer.WriteValue("rateColumnUId", guidConverter, RateColumnUId, _defaultRateColumnUId);
			writer.WriteValue("baseCurrencyValueColumnUId", guidConverter, BaseCurrencyValueColumnUId,
					_defaultBaseCurrencyValueColumnUId);
		}
        
        // Produces a copy through the copy constructor, which carries over only values that differ
        // from the defaults.
        public override object Clone() {
			return new MultiCurrencyEdit(this);
		}
        
		// Writes this control's settings after the base class's, each with its default, under the
		// same keys that ApplyMetaDataValue reads.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(CurrentCurrencyUIdColumnUIdPropertyName, CurrentCurrencyUIdColumnUId, _defaultColumnUId);
			writer.WriteValue(CurrentCurrencyValueColumnUIdPropertyName, CurrentCurrencyValueColumnUId,
				_defaultColumnUId);
			writer.WriteValue(RateColumnUIdPropertyName, RateColumnUId, _defaultColumnUId);
			writer.WriteValue(BaseCurrencyValueColumnUIdPropertyName, BaseCurrencyValueColumnUId, _defaultColumnUId);
			writer.WriteValue(CurrentCurrencyEditEnabledPropertyName, CurrentCurrencyEditEnabled,
				_defaultCurrentCurrencyEditEnabled);
			writer.WriteValue(CurrentCurrencyRateEditEnabledPropertyName, CurrentCurrencyRateEditEnabled,
				_defaultCurrentCurrencyRateEditEnabled);
			writer.WriteValue(BaseCurrencyValueEditEnabledPropertyName, BaseCurrencyValueEditEnabled,
				_defaultBaseCurrencyValueEditEnabled);
			writer.WriteValue(CurrentCurrencyValueEditEnabledPropertyName, CurrentCurrencyValueEditEnabled,
				_defaultCurrentCurrencyValueEditEnabled);
			// The AjaxEvents getter creates the handlers if needed. They are wrapped in a nested
			// object under their own key so that ApplyMetaDataValue can step into it.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		#endregion
        
    }    
	#endregion
}
