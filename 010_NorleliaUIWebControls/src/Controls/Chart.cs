/*
 * Server-side chart control that owns two child collections, series and axes, and keeps them in
 * step with its Controls and LazyItems lists through the collections' add, insert and remove
 * events. When saved to a package, WriteMetaData writes the legend position, the series metadata,
 * and then the ordered UId lists of series and axes. When loaded, ApplyMetaDataValue reads those
 * lists into private fields, and CompleteApplyingMetaDataValues then rebuilds both collections by
 * looking up each UId among the page controls. For the browser, WriteInitialConfig sends the
 * legend position, both collections and the label and tooltip formats, and Draw queues a client
 * call that renders the chart.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Norlelia.Core;
using Norlelia.Core.Entities;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json.Converters;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.Common;
using System.ComponentModel;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Norlelia.UI.WebControls.Controls
{
    #region Classes: Chart

    /// <summary>
    ///		Определяет и создает диаграммы.
    /// </summary>
    [DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.Server)]
    [DesignModeProperty(Name = "Name", UsageType = DesignModeUsageType.Design)]
    [DesignModeProperty(Name = "Caption", FormatType = DesignModePropertyScriptFormatType.String,
        ForeignPackageEditMode = ForeignPackageEditMode.JustNew,
        UsageType = DesignModeUsageType.Design)]
    [DesignModeProperty(Name = "Height", DefValue = "300", UsageType = DesignModeUsageType.Design)]
    [DesignModeProperty(Name = "Width", DefValue = "300", UsageType = DesignModeUsageType.Design)]
    // Свойства Axis и Series недоступны в дизайнере, но необходимы для корректной работы (для их сохранения в пакете).
    [DesignModeProperty(Name = "Series", InnerProperty = true, UsageType = DesignModeUsageType.Server)]
    [DesignModeProperty(Name = "Axis", InnerProperty = true, UsageType = DesignModeUsageType.Server)]
    // Свойства Axis и Series должны располагаться до свойства LegendPosition, по которому строится диаграмма.
    [DesignModeProperty(Name = "LegendPosition", Group = "Appearance", MetaPropertyName = LegendPositionPropertyName,
        Position = 2, FormatType = DesignModePropertyScriptFormatType.String,
        UsageType = DesignModeUsageType.Design, DefValue = ChartLegendPosition.Bottom)]
    [DesignModeProperty(Name = "Hidden", FormatType = DesignModePropertyScriptFormatType.String, UsageType = DesignModeUsageType.Design)]
    [DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Advanced)]
    [InstanceOf(ClassName = "Norlelia.Chart")]
    [PageDesigner(typeof(PageSchemaBlankControlDesigner))]
    public class Chart : Container
    {
        #region Constants: Private

        /// <summary>
        ///		Имя свойства для хранения идентификаторов серий диаграммы.
        /// </summary>
        private const string SeriesUIdsPropertyName = "FM2";

        /// <summary>
        ///		Префикс имени свойства для хранения идентификатора серий диаграммы.
        /// </summary>
        private const string SeriesUIdPropertyName = "FM3";

        /// <summary>
        ///		Имя свойства оси диаграммы.
        /// </summary>
        private const string AxisPropertyName = "FM7";

        /// <summary>
        ///		Имя и префикс свойства идентификатора оси диаграмм.
        /// </summary>
        private const string AxisUIdPropertyName = "FM8";

        /// <summary>
        ///		Имя свойства расположения легенды для диаграммы.
        /// </summary>
        private const string LegendPositionPropertyName = "FM9";

        /// <summary>
        ///		Имя свойства для хранения свойств серии диаграммы.
        /// </summary>
        private const string SeriesPropertyName = "FM10";

        #endregion

        #region Constants: Public

        /// <summary>
        ///		Процент в выделенном секторе (тег).
        /// </summary>
        public const string PercentCode = "[#Percent#]";

        /// <summary>
        ///		Через какую точку идет линия (тег).
        /// </summary>
        public const string PointNameCode = "[#PointName#]";

        /// <summary>
        ///		Значение Х (тег).
        /// </summary>
        public const string CoordinateXCode = "[#XValue#]";

        /// <summary>
        ///		Значение Y (тег).
        /// </summary>
        public const string CoordinateYCode = "[#YValue#]";

        #endregion

        #region Fields: Private

        /// <summary>
        ///		Коллекция идентификаторов серий диаграммы.
        /// </summary>
        private Collection<Guid> _chartSeriesUIds;

        /// <summary>
        ///		Коллекция идентификаторов осей диаграммы.
        /// </summary>
        private Collection<Guid> _chartAxisUIds;

        /// <summary>
        /// Both collections start out null and are created by their getters on first access. The
        /// default constructor forces _axis to exist through EnsureCreateAxis.
        /// </summary>
        private ChartSeriesCollection _series;
        private ChartAxisCollection _axis;

        #endregion

        #region Fields: Protected

        /// <summary>
        ///		Положение легенды для диаграммы.
        /// </summary>
        [CLSCompliant(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        protected ChartLegendPosition _defaultLegendPosition = ChartLegendPosition.Bottom;

        /// <summary>
        ///		Формат метки диаграммы.
        /// </summary>
        [CLSCompliant(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        protected string _defaultDataLabelFormat = string.Empty;

        /// <summary>
        ///		Формат всплывающей подсказки (вывода значений в титул при наведении курсора).
        /// </summary>
        [CLSCompliant(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        protected string _defaultToolTipFormat = string.Empty;

        #endregion

        #region Constructors: Public

        /// <summary>
        ///		Конструктор, используемый для создания копии.
        /// </summary>
        public Chart()
        {
            // These 300-pixel defaults match the DefValue of "300" that the designer attributes
            // give for Height and Width.
            _defaultWidth = Unit.Pixel(300);
            _defaultHeight = Unit.Pixel(300);
            // Gives every new chart one X axis and one Y axis. The copy constructor does not call
            // this.
            EnsureCreateAxis();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса Norlelia.UI.WebControls.Controls.Chart.
        /// </summary>
        /// <param name="source">Копируемый объект.</param>
        public Chart(Chart source)
            : base(source)
        {
            _defaultWidth = Unit.Pixel(300);
            _defaultHeight = Unit.Pixel(300);
            // LegendPosition is copied only when it differs from the default, so an unchanged
            // value stays out of ViewState and the getter keeps falling back to
            // _defaultLegendPosition.
            if (source.LegendPosition != _defaultLegendPosition) {
                LegendPosition = source.LegendPosition;
            }
        }

        #endregion

        #region Properties: Public

        /// <summary>
        /// Возвращает имя клиентского типа элемента управления.
        /// </summary>
        public override string XTypeName
        {
            get
            {
                return "chart";
            }
        }

        /// <SPEC name="ChartCaptionProperty(Controls)"/>
        [Browsable(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public override LocalizableString Caption
        {
            get
            {
                return GetCaption();
            }
            set
            {
                base.Caption = value;
            }
        }

        /// <SPEC name="ChartLegendPositionProperty(Controls)"/>
        [DefaultValue(ChartLegendPosition.Bottom)]
        public virtual ChartLegendPosition LegendPosition
        {
            get
            {
                // A null ViewState entry means the position was never set, so the protected
                // default applies. A subclass can change that default by assigning
                // _defaultLegendPosition.
                object legendPosition = ViewState["LegendPosition"];
                return (legendPosition == null) ? _defaultLegendPosition
                    : (ChartLegendPosition)legendPosition;
            }
            set
            {
                ViewState["LegendPosition"] = value;
            }
        }

        /// <SPEC name="ChartSeriesProperty(Controls)"/>
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [DefaultValue(null)]
        public virtual ChartSeriesCollection Series
        {
            get
            {
                // The collection is created once, with a fresh Guid UId and an ID of "c" plus 32
                // hex digits, because format "N" has no hyphens. The three handlers are attached
                // only at this point, so they are never added twice, and they mirror later items
                // into Controls and LazyItems.
                if (_series == null) {
                    _series = new ChartSeriesCollection() { UId = Guid.NewGuid() };
                    _series.ID = "c" + _series.UId.ToString("N");
                    _series.AfterItemAdd += AfterItemAdd;
                    _series.AfterItemInsert += AfterItemInsert;
                    _series.AfterItemRemove += AfterItemRemove;
                }
                return _series;
            }
        }

        /// <SPEC name="ChartAxisProperty(Controls)"/>
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [DefaultValue(null)]
        public virtual ChartAxisCollection Axis
        {
            get
            {
                if (_axis == null) {
                    // Axes get the same lazy setup and share the same handlers as Series, so both
                    // kinds of item land in the one Controls list.
                    _axis = new ChartAxisCollection() { UId = Guid.NewGuid() };
                    _axis.ID = "c" + _axis.UId.ToString("N");
                    _axis.AfterItemAdd += AfterItemAdd;
                    _axis.AfterItemInsert += AfterItemInsert;
                    _axis.AfterItemRemove += AfterItemRemove;

                }
                return _axis;
            }
        }

        /// <SPEC name="ChartDataLabelProperty(Controls)"/>
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.Simple)]
        [Browsable(false)]
        public string DataLabelFormat
        {
            get
            {
                // Uses the same null-fallback pattern as LegendPosition. Until a value is set,
                // this returns _defaultDataLabelFormat, which is an empty string unless a subclass
                // changes it.
                object percentCodeFormat = ViewState["DataLabelFormat"];
                return (percentCodeFormat == null) ? _defaultDataLabelFormat : (string)percentCodeFormat;
            }
            set
            {
                ViewState["DataLabelFormat"] = value;
            }
        }

        /// <SPEC name="ChartToolTipProperty(Controls)"/>
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.Simple)]
        [Browsable(false)]
        public string ToolTipFormat
        {
            get
            {
                object tagCodeFormat = ViewState["ToolTipFormat"];
                // Uses the same fallback as DataLabelFormat, with _defaultToolTipFormat as the
                // default.
                return (tagCodeFormat == null) ? _defaultToolTipFormat : (string)tagCodeFormat;
            }
            set
            {
                ViewState["ToolTipFormat"] = value;
            }
        }

        #endregion

        #region Methods: Private

        /// <summary>
        ///		Записывает свойство, в котором хранится коллекция идентификаторов серий.
        /// </summary>
        /// <param name="writer">Писатель.</param>
        private void WriteSeriesUIds(DataWriter writer)
        {
            // Writes one nested object with one value per series. Each key is the prefix plus the
            // index, so the key for index 2 is SeriesUIdPropertyName followed by "2". The values
            // follow Series order, and that order is what ReadSeriesUIds uses to rebuild the
            // collection.
            writer.WriteStartObject(SeriesUIdsPropertyName);
            for (int i = 0; i < Series.Count; i++) {
                writer.WriteValue(SeriesUIdPropertyName + i, Series[i].UId.ToString(), string.Empty);
            }
            writer.WriteFinishObject();
        }

        /// <summary>
        ///		Записывает свойство, в котором хранится коллекция идентификаторов осей.
        /// </summary>
        /// <param name="writer">Писатель.</param>
        private void WriteAxisUIds(DataWriter writer)
        {
            // The axis list is written under AxisPropertyName, and ApplyMetaDataValue sends that
            // same name to ReadAxisUIds. The keys use the AxisUIdPropertyName prefix plus the
            // index.
            writer.WriteStartObject(AxisPropertyName);
            for (int i = 0; i < Axis.Count; i++) {
                writer.WriteValue(AxisUIdPropertyName + i, Axis[i].UId.ToString(), string.Empty);
            }
            writer.WriteFinishObject();
        }

        /// <summary>
        ///		Читает свойство, в котором хранится коллекция идентификаторов серий.
        /// </summary>
        /// <param name="reader">Ридер.</param>
        private void ReadSeriesUIds(DataReader reader)
        {
            // Each call replaces any list read earlier. The loop collects GUIDs from ReadInto
            // until a null or empty name comes back, then ReadOut closes the nested object. Key
            // names are not checked, so only their order decides each series' position.
            _chartSeriesUIds = new Collection<Guid>();
            for (string name = reader.ReadInto(); !string.IsNullOrEmpty(name); name = reader.Read()) {
                Guid seriesUId = reader.GetGuidValue();
                _chartSeriesUIds.Add(seriesUId);
            }
            reader.ReadOut();
        }

        /// <summary>
        ///		Читает свойство, в котором хранится коллекция идентификаторов осей.
        /// </summary>
        /// <param name="reader">Ридер.</param>
        private void ReadAxisUIds(DataReader reader)
        {
            // Reads the axis UIds in the same way as the series UIds, filling _chartAxisUIds in
            // stored order for CompleteApplyingMetaDataValues to use.
            _chartAxisUIds = new Collection<Guid>();
            for (string name = reader.ReadInto(); !string.IsNullOrEmpty(name); name = reader.Read()) {
                Guid seriesUId = reader.GetGuidValue();
                _chartAxisUIds.Add(seriesUId);
            }
            reader.ReadOut();
        }
        #endregion

        #region Methods: Protected

        /// <summary>
        /// Окончание выполнения метода OnPreRender.
        /// Добавляет клиентские скрипты, которые могут потребоваться в ходе дальнейшего выполнения.
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnPreRender(EventArgs e) {
            // The base runs first. The chart script include is registered only on full page
            // requests, because the method returns early when Ext.IsAjaxRequest is true.
            base.OnPreRender(e);
            // Чтобы в ajaxRequest не передавались скрипты ExtJs (ускорение).
            if (Ext.IsAjaxRequest) {
                return;
            }
            ScriptManager.RegisterClientScriptIncludeInternal(typeof(Chart), "rm=Norlelia.UI.WebControls&r=chart.js");
        }

        /// <summary>
        ///		Читает дополнительные данные из ридера.
        /// </summary>
        /// <param name="reader">Ридер.</param>
        protected override void ApplyMetaDataValue(DataReader reader) {
            // The base reads its own properties first. Names this class does not know fall through
            // the switch with no effect.
            base.ApplyMetaDataValue(reader);
            switch (reader.CurrentName) {
                case LegendPositionPropertyName:
                    LegendPosition = reader.GetEnumValue<ChartLegendPosition>();
                    break;
                case SeriesUIdsPropertyName:
                    ReadSeriesUIds(reader);
                    break;
                case SeriesPropertyName:
                    // ReadInto and ReadOut bracket the nested object that WriteMetaData opens with
                    // WriteStartObject and closes with WriteFinishObject.
                    reader.ReadInto();
                    Series.ReadMetaData(reader);
                    reader.ReadOut();
                    break;
                case AxisPropertyName:
                    ReadAxisUIds(reader);
                    break;
            }
        }

        /// <summary>
        ///		Завершение процесса применения значений внутренних свойств.
        /// </summary>
        protected override void CompleteApplyingMetaDataValues(
            ) {
            base.CompleteApplyingMetaDataValues();
            // The series are rebuilt only when a non-empty UId list was read. Otherwise the
            // collection keeps its current items. Each UId is looked up among the page controls,
            // given the chart's ParentSchema, and added in stored order.
            if (_chartSeriesUIds != null && _chartSeriesUIds.Count > 0) {
                Series.Clear();
                foreach (Guid seriesUId in _chartSeriesUIds) {
                    var find = FindPageControlByUId(seriesUId) as ChartSeries;
                    find.ParentSchema = ParentSchema;
                    Series.Add(find);
                }
            }
            if (_chartAxisUIds != null && _chartAxisUIds.Count > 0) {
                // The saved axes replace the default X and Y axes that the constructor created.
                // Without saved axes, those defaults stay in place.
                Axis.Clear();
                foreach (Guid axisUId in _chartAxisUIds) {
                    var find = FindPageControlByUId(axisUId) as ChartAxis;
                    find.ParentSchema = ParentSchema;
                    Axis.Add(find);
                }
            }
        }

        /// <summary>
        ///		Действие после клонирования дочерних элементов.
        /// </summary>
        /// <param name="source">Копируемый объект.</param>
        protected override void CloneChildControls(PageControl source) {
            // The source must be a Chart, or the cast throws. Series are copied through the
            // ChartSeries copy constructor and axes through Clone, and each Add goes through
            // AfterItemAdd.
            var chartSource = (Chart)source;
            foreach (var chartSeries in chartSource.Series) {
                Series.Add(new ChartSeries(chartSeries));
            }
            foreach (var chartAxis in chartSource.Axis) {
                Axis.Add(chartAxis.Clone() as ChartAxis);
            }
        }

        protected override void AfterItemAdd(Component item) {
            // Both lists are checked before adding, so an item that is already present, for
            // example during a rebuild, is not added a second time.
            if (!Controls.Contains(item)) {
                Controls.Add(item);
            }
            if (!LazyItems.Contains(item)) {
                LazyItems.Add(item);
            }
        }

        protected override void AfterItemInsert(int position, Component item) {

            if (!Controls.Contains(item)) {
                // The same position index is used for Controls and for LazyItems.
                Controls.AddAt(position, item);
            }
            if (!LazyItems.Contains(item)) {
                LazyItems.Insert(position, item);
            }
        }

        protected override void AfterItemRemove(Component item) {
            // Removal affects only LazyItems. The item is not taken out of Controls here.
            if (LazyItems.Contains(item)) {
                LazyItems.Remove(item);
            }
        }

        protected void EnsureCreateAxis() {
            // Runs only when there are no axes. It adds an X axis at the bottom and a Y axis at
            // the left, each with a new Guid, an ID of "XAxis" or "YAxis" plus 32 hex digits, and
            // the chart's CreatedInSchemaUId.
            if (Axis.Count == 0) {
                var xAxis = new ChartXAxis();
                var yAxis = new ChartYAxis();
                xAxis.UId = Guid.NewGuid();
                xAxis.ID = "XAxis" + xAxis.UId.ToString("N");
                xAxis.Location = ChartXAxisLocation.Bottom;
                xAxis.CreatedInSchemaUId = CreatedInSchemaUId;
                yAxis.UId = Guid.NewGuid();
                yAxis.ID = "YAxis" + yAxis.UId.ToString("N");
                yAxis.Location = ChartYAxisLocation.Left;
                yAxis.CreatedInSchemaUId = CreatedInSchemaUId;
                Axis.Add(xAxis);
                Axis.Add(yAxis);
            }
        }

        #endregion

        /// <summary>
        ///		Запись начальной конфигурации
        /// </summary>
        /// <param name="writer">Писатель.</param>
        /// <param name="owner">Владелец.</param>
        public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
            // The legend position and the two formats are written with their defaults as the third
            // argument. Series and Axis are serialised whole through ItemCollectionJsonConverter.
            base.WriteInitialConfig(writer, owner);
            writer.WriteValue("legendPosition", LegendPosition, _defaultLegendPosition);
            writer.WriteValue("seriesConfig", new ItemCollectionJsonConverter(), Series);
            writer.WriteValue("axisConfig", new ItemCollectionJsonConverter(), Axis);
            writer.WriteValue("dataLabelFormat", DataLabelFormat, _defaultDataLabelFormat);
            writer.WriteValue("toolTipFormat", ToolTipFormat, _defaultToolTipFormat);
        }

        #region Methods: Public

        /// <summary>
        ///		Создает и возвращает копию текущего объекта.
        /// </summary>
        /// <returns>Объект-копия.</returns>
        public override object Clone()
        {
            // Copying goes through the copy constructor, so a clone starts without the default
            // axes that the parameterless constructor adds.
            return new Chart(this);
        }

        /// <summary>
        /// Записывает свойства элемента управления в писателя.
        /// </summary>
        /// <remarks>Переопределив, записывает больше дополнительных свойств этого класса в писателя.</remarks>
        /// <seealso cref="T:Norlelia.Common.DataWriter">DataWriter</seealso>
        /// <param name="writer">Объект Norlelia.Common.DataWriter для записи.</param>
        public override void WriteMetaData(DataWriter writer)
        {
            // Only the series have their metadata written here. Axes are saved as a UId list alone
            // and are found again by UId when the chart is loaded.
            base.WriteMetaData(writer);
            writer.WriteValue(LegendPositionPropertyName, LegendPosition, _defaultLegendPosition);
            writer.WriteStartObject(SeriesPropertyName);
            Series.WriteMetaData(writer);
            writer.WriteFinishObject();
            WriteSeriesUIds(writer);
            WriteAxisUIds(writer);
        }

        /// <summary>
		///		Добавление дочерних элементо управления страницы.
		/// </summary>
		/// <param name="pageControl">Элемент.</param>
		public override void AddItem(PageControl pageControl) {
			// Any control that is not a ChartSeries is cast to ChartAxis. Routing each item to its
			// collection makes the event handlers keep Controls and LazyItems in sync.
			if (pageControl is ChartSeries) {
				Series.Add((ChartSeries)pageControl);
			} else {
				Axis.Add((ChartAxis) pageControl);
			}
		}
        /// <summary>
        ///		Добавление дочерних элементо управления страницы.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="pageControl">Элемент.</param>
        public override void InsertItem(int index, PageControl pageControl) {
            if (pageControl is ChartSeries) {
                // The index is a position within the target collection, either Series or Axis, not
                // within the combined list of children.
                Series.Insert(index, (ChartSeries)pageControl);
            } else {
                Axis.Insert(index, (ChartAxis)pageControl);
            }
        }

        /// <summary>
        ///		Удаление дочерних элементо управления страницы.
        /// </summary>
        /// <param name="pageControl">Элемент.</param>
        public override void RemoveItem(PageControl pageControl) {
            if (pageControl is ChartSeries) {
                // Removal takes the same route, so AfterItemRemove drops the item from LazyItems.
                Series.Remove((ChartSeries)pageControl);
            } else {
                Axis.Remove((ChartAxis)pageControl);
            }
        }

        /// <summary>
        ///		Отрисовка всей диаграммы с учетом настроек.
        /// </summary>
        public void Draw() {
            // Queues a script that calls drawChart on the client object named by ClientID. For
            // example, a ClientID of "chart1" gives "chart1.drawChart()".
            ScriptManager.AddScript(String.Format("{0}.drawChart()",ClientID));
        }
        
        #endregion
    }

    #endregion
}
