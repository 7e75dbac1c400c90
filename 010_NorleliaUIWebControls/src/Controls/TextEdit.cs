/*
 * A server text input control whose settings are kept in view state and fall back to defaults held
 * in protected fields. The same defaults are passed to the config and metadata writers beside each
 * current value. The minimum search length and comparison type come from system settings through
 * UserConnection when one is available. Metadata uses the short keys "DL1" for the Ajax events
 * block and "DL2" for the secure flag. WriteMetaData writes these keys and ApplyMetaDataValue
 * reads them, so the two must stay in step. Clone goes through the copy constructor.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;

	/// <summary>
	/// Управляющий элемент, представляющий элемент управления ввода текста.
	/// </summary>
	[ValidationProperty("Text")]
	[DefaultEvent("TextChanged")]
	[DefaultProperty("Text")]
	[DesignModeGroup(Name = "Behaviour", Position = 5)]
	[DesignModeGroup(Name = "Documentation", Position = 6)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Server,
		ForeignPackageEditMode = ForeignPackageEditMode.Localizable)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "CaptionPosition", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 4, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "AlignedByCaption", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "EmptyText", Position = 5, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Client, Position = 6)]
	[DesignModeProperty(Name = "Width", Position = 8, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Margins", Position = 12, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Enabled", Position = 16, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden", Position = 17, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "DataSource", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Required", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "IsSecureValue", Position = 18, FormatType = DesignModePropertyScriptFormatType.ECMAScript,
		MetaPropertyName = IsSecureValuePropertyName, UsageType = DesignModeUsageType.Client, DefValue = false,
		Group = "Behaviour")]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.DesignTime,
		MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeClass(UsageType = DesignModeUsageType.Server)]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[ControlValueProperty("Text")]
	[SupportsEventValidation]
	[InstanceOf(ClassName = "Norlelia.TextEdit")]
	public class TextEdit : BaseEdit
	{
		// These keys are shared by the design-mode attributes, WriteMetaData and
		// ApplyMetaDataValue; renaming one means metadata written under the old key no longer
		// matches the switch.
		private const string AjaxEventsPropertyName = "DL1";
		private const string IsSecureValuePropertyName = "DL2";

		#region Fields: Protected

		[CLSCompliant(false), SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", 
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultIsSecureValue = false;

		[CLSCompliant(false), SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultAutoComplete = false;

		#endregion

		#region Fields: Private

		// Set lazily by the AjaxEvents getter or by the copy constructor; it stays null until one
		// of them runs.
		private TextEditAjaxEvents _ajaxEvents;

		[CLSCompliant(false), SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultSourceSchemaUId = Guid.Empty;

		[CLSCompliant(false), SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultSourceSchemaColumnName = string.Empty;

		// Returned when there is no UserConnection or the system setting yields null.
		[CLSCompliant(false), SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected int _defaultSearchMinCharCount = 3;

		[CLSCompliant(false), SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected FilterComparisonType _defaultfilterComparisonType = FilterComparisonType.StartWith;

		#endregion

		#region Constructors

		public TextEdit()
		{
		}

		// Copies only values that differ from the defaults, so settings the source never changed
		// stay out of the new control's view state and keep falling back to the defaults. Ajax
		// events are copied through the TextEditAjaxEvents copy constructor and attached by the
		// private setter.
		public TextEdit(TextEdit source) : base(source)
		{
			if (source._ajaxEvents != null) {
				AjaxEvents = new TextEditAjaxEvents(source._ajaxEvents);
			}
			if (source.IsSecureValue != _defaultIsSecureValue) {
				IsSecureValue = source.IsSecureValue;
			}
			if (source.AutoComplete != _defaultAutoComplete) {
				AutoComplete = source.AutoComplete;
			}
			if (!source.SourceSchemaUId.Equals(_defaultSourceSchemaUId)) {
				SourceSchemaUId = source.SourceSchemaUId;
			}
			if (!source.SourceSchemaColumnName.Equals(_defaultSourceSchemaColumnName)) {
				SourceSchemaColumnName = source.SourceSchemaColumnName;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Тип элемента управления в потоке конфигурации.
		/// </summary>
		public override string XTypeName {
			get {
				return "textedit";
			}
		}

		/// <summary>
		/// Признак безопасного поля ввода.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool IsSecureValue {
			// A null view state entry means the flag was never set, so the default field is
			// returned.
			get {
				object flag = ViewState["IsSecureValue"];
				if (flag != null) {
					return (bool)flag;
				}
				return _defaultIsSecureValue;
			}
			set {
				ViewState["IsSecureValue"] = value;
			}
		}

		[DefaultValue(false)]
		[AjaxEventUpdate(Script = "{0}.enableAutoComplete({1});")]
		public virtual bool AutoComplete {
			get {
				object flag = ViewState["AutoComplete"];
				if (flag != null) {
					return (bool)flag;
				}
				return _defaultAutoComplete;
			}
			set {
				ViewState["AutoComplete"] = value;
			}
		}

		// Read-only and not cached: each read with a UserConnection queries
		// "StringColumnSearchMinCharCount" again. A missing connection or a null setting gives 3,
		// and a non-null value is cast straight to int.
		[DefaultValue(3)]
		public int SearchMinCharCount {
			get {
				if (UserConnection == null) {
					return _defaultSearchMinCharCount;
				}
				object value;
				SysSettings.TryGetValue(UserConnection, "StringColumnSearchMinCharCount", out value);
				if (value == null) {
					return _defaultSearchMinCharCount;
				}
				return (int)value;
			}
		}

		// View state is checked first, then the "StringColumnSearchComparisonType" system setting.
		// A setting equal to StartWith is returned without caching. Any other setting is stored in
		// view state, so later reads skip the lookup and the value travels with the control's
		// state.
		[DefaultValue(FilterComparisonType.StartWith)]
		[AjaxEventUpdate(MethodName = "SetFilterComparisonType")]
		public FilterComparisonType FilterComparisonType {
			get {
				object flag = ViewState["FilterComparisonType"];
				if (flag != null) {
					return (FilterComparisonType)flag;
				}
				if (UserConnection == null) {
					return _defaultfilterComparisonType;
				}
				object value;
				SysSettings.TryGetValue(UserConnection, "StringColumnSearchComparisonType", out value);
				if (value == null || _defaultfilterComparisonType.Equals(value)) {
					return _defaultfilterComparisonType;
				}
				FilterComparisonType filterComparisonType = (FilterComparisonType)value;
				ViewState["FilterComparisonType"] = filterComparisonType;
				return filterComparisonType;
			}
			set {
				ViewState["FilterComparisonType"] = value;
			}
		}

		[ViewStateMember]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual TextEditAjaxEvents AjaxEvents {
			// With this getter the property never yields null. On first access it creates the
			// events and binds them to this control as owner. If the control already tracks view
			// state, it starts tracking on the events too, so changes made afterwards are
			// recorded.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new TextEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor to point the copied events' ParentControl and owners at
			// this control and to start tracking view state if needed.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		public virtual Guid SourceSchemaUId {
			get {
				object result = ViewState["SourceSchemaUId"];
				if (result != null) {
					return (Guid)result;
				}
				return _defaultSourceSchemaUId;
			}
			set {
				ViewState["SourceSchemaUId"] = value;
			}
		}

		public virtual string SourceSchemaColumnName {
			get {
				object result = ViewState["SourceSchemaColumnName"];
				if (result != null) {
					return (string)result;
				}
				return _defaultSourceSchemaColumnName;
			}
			set {
				ViewState["SourceSchemaColumnName"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		// Only a non-empty Text is pushed to the client through SetValue before client init; an
		// empty Text sends nothing.
		protected override void OnBeforeClientInit(Observable sender)
		{
			base.OnBeforeClientInit(sender);
			if (!string.IsNullOrEmpty(Text)) {
				SetValue(Text);
			}
		}

		// The base handles its own keys first, and keys this switch does not know pass through
		// untouched. For DL1 the reader steps into the nested object so AjaxEvents reads only its
		// contents, then steps out. This mirrors WriteStartObject and WriteFinishObject in
		// WriteMetaData.
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case IsSecureValuePropertyName:
					IsSecureValue = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		// Each value is paired with its default. Reading searchMinCharCount and
		// filterComparisonType here may trigger system-setting lookups, and filterComparisonType
		// can be cached into view state as a side effect.
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("isSecureValue", IsSecureValue, _defaultIsSecureValue);
			writer.WriteValue("autoCompleteEnabled", AutoComplete, _defaultAutoComplete);
			writer.WriteValue("sourceSchemaUId", SourceSchemaUId, _defaultSourceSchemaUId);
			writer.WriteValue("sourceSchemaColumnName", SourceSchemaColumnName, _defaultSourceSchemaColumnName);
			writer.WriteValue("searchMinCharCount", SearchMinCharCount, _defaultSearchMinCharCount);
			writer.WriteValue("filterComparisonType", FilterComparisonType,
				FilterComparisonType.StartWith);
		}

		public override object Clone()
		{
			return new TextEdit(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(IsSecureValuePropertyName, IsSecureValue, _defaultIsSecureValue);
			// With the base getter, which creates the events on demand, this test passes and the
			// DL1 block is written on every call.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		// Accepts either a string or a value that unboxes to the enum. A string is matched
		// case-insensitively against every member, so "startwith" gives StartWith. An unmatched
		// string keeps the default. Only a client script is added here; the server-side
		// FilterComparisonType property is not changed.
		public void SetFilterComparisonType(object value)
		{
			var comparisonType = _defaultfilterComparisonType;
			if (value is string) {
				foreach (FilterComparisonType item in Enum.GetValues(typeof(FilterComparisonType))) {
					if (item.ToString().ToLower() == value.ToString().ToLower()) {
						comparisonType = item;
					}
				}
			} else {
				comparisonType = (FilterComparisonType)value;
			}
			ScriptManager.AddScript("{0}.filterComparisonType = '{1}'", ClientID,
				Json.Serialize(comparisonType, new EnumValueJsonConverter()));
		}
		// Reverses the HTML encoding done by SetSafeValue; it goes through HttpContext.Current, so
		// it needs a current request.
		public string GetSafeValue() {
			return System.Web.HttpContext.Current.Server.HtmlDecode(Text);
		}

		public void SetSafeValue(string value) {
			// Text keeps the encoded form, for example "a<b" becomes "a&lt;b". The client receives
			// that same encoded string as JSON and decodes it with Ext.util.Format.htmlDecode, so
			// the field shows the original characters.
			var encodedValue = System.Web.HttpContext.Current.Server.HtmlEncode(value);
			Text = encodedValue;
			ScriptManager.AddScript("{0}.setValue(Ext.util.Format.htmlDecode({1}));", ClientID, Json.Serialize(encodedValue));
		}

		#endregion
	}
}
