using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Common.Json;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ChartSeries
	[InstanceOf(ClassName = "Norlelia.ChartSeries")]
	[DesignModeProperty(Name = "Caption", Position = 2, UsageType = DesignModeUsageType.Server,
	FormatType = DesignModePropertyScriptFormatType.None)]
	[PageDesigner(typeof(ChartSeriesControlDesigner))]
	[DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Name", Position = 1)]
	[DesignModeProperty(Name = "SeriesKind", UsageType = DesignModeUsageType.Server, MetaPropertyName = "FO1",
	DefValue = ChartSeriesKind.Line, Group = "Appearance", FormatType = DesignModePropertyScriptFormatType.None,
	Position = 3)]

	/// <summary>
	/// Предоставляет элементы управления для ряда.
	/// </summary>
	public class ChartSeries : Component
	{

		#region Constants: Private

		/// <summary>
		/// Must match MetaPropertyName in the class-level SeriesKind attribute, because
		/// ApplyMetaDataValue matches on this name.
		/// </summary>
		private const string SeriesKindPropertyName = "FO1";

		#endregion

		#region Fields: Protected

		[CLSCompliant(false)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected ChartSeriesKind _defaultSeriesKind = ChartSeriesKind.Line;

		#endregion

		#region Constructors: Public

		public ChartSeries() {
		}

		public ChartSeries(ChartSeries source) : base(source) {
			// Only values that differ from their defaults are copied. The caption is copied only
			// when set, and it is placed in a new LocalizableString instance instead of reusing
			// the source object.
			if (source.SeriesKind != _defaultSeriesKind) {
				SeriesKind = source.SeriesKind;
			}
			if (source.Caption.HasValue && source.Caption.Value != _defaultCaption) {
				Caption = new LocalizableString(source.Caption);
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "chartseries";
			}
		}

		/// <summary>
		/// Устанавливает или возвращает локализируемую строку.
		/// </summary>
		[Browsable(true)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public override LocalizableString Caption {
			get {
				// The first read stores an empty LocalizableString, so merely reading Caption adds
				// a ViewState entry.
				return (LocalizableString)ViewState["Caption"] ?? (LocalizableString)(ViewState["Caption"] = new LocalizableString());
			}
			set {
				// Merges with the current caption instead of replacing it.
				ViewState["Caption"] = LocalizableString.Merge((LocalizableString)ViewState["Caption"], value);
			}
		}

		/// <summary>
		/// Устанавливает или возвращает тип серии.
		/// </summary>
		[DefaultValue(ChartSeriesKind.Line)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual ChartSeriesKind SeriesKind {
			get {
				object value = ViewState["SeriesKind"];
				if (value != null) {
					return (ChartSeriesKind)value;
				}
				return _defaultSeriesKind;
			}
			set {
				ViewState["SeriesKind"] = value;
			}
		}

		#endregion
		#region Methods: Private

		/// <summary>
		/// x and y are boxed so every typed overload shares one path. The chosen overload decides
		/// which axis holds dates or categories. The result goes through the virtual
		/// AddPoint(string), so overrides of that method see typed points too.
		/// </summary>
		private void AddPointInternal(object x, object y) {
			var point = new Point(x, y);
			var pointStr = JsonConvert.SerializeObject(point, new PointJsonConverter());
			AddPoint(pointStr);
		}

		/// <summary>
		/// A null list throws in the loop. An empty list is still serialized and passed on to
		/// AddPoints(string).
		/// </summary>
		private void AddPointsInternal<XType, YType>(List<Tuple<XType, YType>> points) {
			var pointList = new List<Point>();
			foreach (Tuple<XType, YType> point in points) {
				pointList.Add(new Point(point.Item1, point.Item2));
			}
			string pointsStr = JsonConvert.SerializeObject(pointList, new PointCollectionJsonConverter());
			AddPoints(pointsStr);
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case SeriesKindPropertyName :
					SeriesKind = reader.GetEnumValue<ChartSeriesKind>();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("caption", Caption, _defaultCaption);
			// The kind is written in lower case here, while SetSeriesKind sends the member name as
			// declared.
			writer.WriteValueToLower("seriesKind", SeriesKind, _defaultSeriesKind);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(SeriesKindPropertyName, SeriesKind, _defaultSeriesKind);
		}

		public override object Clone() {
			return new ChartSeries(this);
		}

		/// <summary>
		/// Добавляет точку с датой и временем на оси Х и заданным значением на оси Y к сериии.
		/// </summary>
		/// <param name="xValue">Значение на оси Х.</param>
		/// <param name="yValue">Значение на оси Y.</param>
		public void AddPoint(DateTime xValue, double yValue) {
			AddPointInternal(xValue, yValue);
		}

		/// <summary>
		/// Добавляет точку с датой и временем на оси Y и заданным значением на оси Х к серии.
		/// </summary>
		/// <param name="xValue">Значение на оси Х.</param>
		/// <param name="yValue">Значение на оси Y.</param>
		public void AddPoint(double xValue, DateTime yValue) {
			AddPointInternal(xValue, yValue);
		}

		/// <summary>
		/// Добавляет точку с категорией и заданным значением на оси Х к серии.
		/// </summary>
		/// <param name="xValue">Значение на оси Х.</param>
		/// <param name="yValue">Значение на оси Y.</param>
		public void AddPoint(string xValue, double yValue) {
			AddPointInternal(xValue, yValue);
		}

		/// <summary>
		/// Добавляет точку с заданными значениями на осях Х, Y к серии.
		/// </summary>
		/// <param name="xValue">Значение на оси Х.</param>
		/// <param name="yValue">Значение на оси Y.</param>
		public void AddPoint(double xValue, double yValue) {
			AddPointInternal(xValue, yValue);
		}

		/// <summary>
		/// Добавляет коллекцию точек со значениями даты и времени к серии.
		/// </summary>
		/// <param name="points">Коллекция точек с датой и временем.</param>
		public void AddPoints(List<Tuple<DateTime, double>> points) {
			AddPointsInternal(points);
		}

		/// <summary>
		/// Добавляет коллекцию точек с значениями даты и времени к серии.
		/// </summary>
		/// <param name="points">Коллекция точек с датой и временем.</param>
		public void AddPoints(List<Tuple<double, DateTime>> points) {
			AddPointsInternal(points);
		}

		/// <summary>
		/// Добавляет коллекцию точек с категорией и заданным значением к серии.
		/// </summary>
		/// <param name="points">Коллекция точек.</param>
		public void AddPoints(List<Tuple<string, double>> points) {
			AddPointsInternal(points);
		}

		/// <summary>
		/// Добавляет коллекцию точек с заданными значениями к серии.
		/// </summary>
		/// <param name="points">Коллекция точек.</param>
		public void AddPoints(List<Tuple<double, double>> points) {
			AddPointsInternal(points);
		}

		/// <summary>
		/// Добавляет точку к серии диаграммы.
		/// </summary>
		/// <param name="pointConfig">Конфигурация точки в JSON. <see cref="Point"/></param>
		public virtual void AddPoint(string pointConfig) {
			// pointConfig is inserted into the script as is, so it must already be a valid JSON
			// literal. Nothing is escaped here.
			this.ScriptManager.AddScript("{0}.addPoint({1});", new object[] {ClientID, pointConfig});
		}

		/// <summary>
		/// Добавляет коллекцию точек к серии диаграммы.
		/// </summary>
		/// <param name="pointsConfig">Конфигурация коллекции точек в JSON. <see cref="PointCollection"/></param>
		public virtual void AddPoints(string pointsConfig) {
			// pointsConfig goes into the script unescaped and must be valid JSON.
			this.ScriptManager.AddScript("{0}.addPoints({1});", new object[] {ClientID, pointsConfig});
		}

		/// <summary>
		/// Удаляет точки серии.
		/// </summary>
		public void ClearPoints() {
			// Only queues client script. This class keeps no points of its own on the server.
			this.ScriptManager.AddScript("{0}.clearPoints(true);", new object[] {ClientID});
		}

		/// <summary>
		/// Устанавливает тип серии.
		/// </summary>
		/// <param name="kind">Тип серии</param>
		public void SetSeriesKind(ChartSeriesKind kind) {
			// Changes only the browser-side series. The SeriesKind property is unchanged, so
			// metadata and the initial config keep the old kind.
			string kindStr = Json.Serialize(kind.ToString());
			this.ScriptManager.AddScript("{0}.setSeriesKind({1});", new object[] {ClientID, kindStr});
		}

		#endregion

	}

	#endregion
}
