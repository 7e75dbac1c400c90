/*
 * Edits a value of type Unit on the server and hands it to the client-side javascript class named
 * by XTypeName. The value lives in view state and falls back to _defaultValue when unset, and
 * WriteInitialConfig sends it to the client together with that default. Ajax event settings sit in
 * an events object created on first use and owned by this control. ApplyMetaDataValue reads that
 * object from page metadata and WriteMetaData writes it back, both under AjaxEventsPropertyName,
 * so the two must agree on that key to round-trip. Clone goes through the copy constructor, which
 * gives the copy its own events object built from the source's.
 */
using Norlelia.UI.WebControls.Utilities.Json;

namespace Norlelia.UI.WebControls.Controls {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using System.Security.Permissions;

	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;
	using Norlelia.UI.WebControls;

	/// <summary>
	/// Контрол, отображающий ввод Чтение и запись unit.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.UnitEdit")]
	[DesignModeProperty(Name = "CaptionVerticalAlign", Position = 7, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Enabled", Position = 14, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AlignedByCaption", Position = 8, UsageType = DesignModeUsageType.Client)]
	[PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[DesignModeClass(DefProperty = "Caption", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Caption", FormatType = DesignModePropertyScriptFormatType.String,
			UsageType = DesignModeUsageType.Server, Position = 2, ForeignPackageEditMode = ForeignPackageEditMode.Modify)]
	[DesignModeProperty(Name = "DataSource", Position = 11, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", Position = 12, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Required", Position = 16, UsageType = DesignModeUsageType.Script)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Client, Position = 3)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 4, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "CaptionPosition", Position = 6, UsageType = DesignModeUsageType.Server, DefValue = CaptionPosition.Left)]
	[DesignModeProperty(Name = "Margins", Position = 9, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Hidden", Position = 15, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AllowEmpty", Position = 17, UsageType = DesignModeUsageType.Script)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Script, MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Client)]
	public class UnitEdit : CompositeLayoutControl {

		#region Properties: Protected

		// Metadata key matched in ApplyMetaDataValue and written in WriteMetaData; metadata
		// written under a different key would no longer be matched on read.
		private const string AjaxEventsPropertyName = "AS3";

		// Stays null until AjaxEvents is first read, which lets the copy constructor skip copying
		// an events object that was never created.
		private CompositeLayoutControlAjaxEvents _ajaxEvents;
		// Fallback returned by Value when view state holds no "Value" entry, and also passed to
		// WriteInitialConfig as the default.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",  Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
        protected Unit _defaultValue = Unit.Empty;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Создание экземпляра класса <see cref="UnitEdit"/>.
		/// </summary>
		public UnitEdit()
			: base() { }

		/// <summary>
		/// Создание экземпляра класса <see cref="UnitEdit"/> используя в качестве прототипа объект <paramref
		/// name="source"/>.
		/// </summary>
		/// <param name="source">Экземпляр класса <see cref="UnitEdit"/> для копирования.</param>
		public UnitEdit(UnitEdit source)
			: base(source) {
			// When the source never created its events object, the copy leaves its own to be
			// created on first access.
			if (source._ajaxEvents != null) {
				// Assigning through the private setter re-parents the new object to this control
				// and starts its view state tracking if this control is already tracking.
				AjaxEvents = new CompositeLayoutControlAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Имя javascript-класса
		/// </summary>
		public override string XTypeName {
			get {
                return "unitedit";
			}
		}

		/// <summary>
		/// Свойства Ajax-событий.
		/// </summary>
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		public virtual CompositeLayoutControlAjaxEvents AjaxEvents {
			get {
				// On lazy creation the object gets this control as owner; if tracking has already
				// begun it must track too, or changes made from now on would not be kept in view
				// state.
				if (_ajaxEvents == null) {
					_ajaxEvents = new CompositeLayoutControlAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		/// <summary>
        /// Значение контрола.
		/// </summary>
		[DefaultValue(typeof(Unit), "")]
		[AjaxEventUpdate(MethodName = "SetValue")]
		public virtual Unit Value {
			get {
				// Unit is a struct stored boxed in view state; _defaultValue is used only when no
				// "Value" entry exists.
				return (Unit)(ViewState["Value"] ?? _defaultValue);
			}
			set {
				ViewState["Value"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Применяет данные о свойствах копонента, загруженных из метаданных страницы.
		/// </summary>
		/// <param name="reader">Объект разбора данных.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Only the events key is handled here; every other name is left to the base call
			// above.
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					// ReadInto and ReadOut bracket the nested events object that AjaxEvents reads
					// from the reader.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Выполняет действия после применения данных о свойствах копонента, загруженных из метаданных страницы.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Записывает конфигурацию на инициализацию.
		/// </summary>
		/// <param name="writer">Объект записи.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Writes the value under "value", giving the writer _defaultValue as the default to
			// compare against.
			writer.WriteValue("value", Value, _defaultValue);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает копию объекта.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public override object Clone() {
			// All copying happens in the copy constructor, including base state and the events
			// object.
			return new UnitEdit(this);
		}

		/// <summary>
		/// Записывает данные о свойствах Ajax-событий.
		/// </summary>
		/// <param name="writer">Объект записи данных.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Reading AjaxEvents here creates the events object if none exists yet; it is then
			// written as a nested object under the same key ApplyMetaDataValue matches.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

	}
}
