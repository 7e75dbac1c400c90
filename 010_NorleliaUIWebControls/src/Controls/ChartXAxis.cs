/*
 * Represents a chart's X axis and adds a location setting to the base axis. The location lives in
 * ViewState and falls back to a default of Bottom. It flows three ways: into metadata under its
 * own key, into the client configuration, and, through SetLocation, into a queued client script
 * call. The copy constructor and Clone carry the location over only when it differs from the
 * default.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Common.Json;
using Norlelia.UI.WebControls.Utilities.Json;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ChartXaxis

	/// <summary>
	/// Предоставляет элементы управления оси Х диаграммы.
	/// </summary>
	[DesignModeProperty(Name = "Location", UsageType = DesignModeUsageType.Server, MetaPropertyName = "FV1",
		DefValue = ChartXAxisLocation.Bottom, Group = "Appearance", FormatType = DesignModePropertyScriptFormatType.None,
		Position = 1)]
	[InstanceOf(ClassName = "Norlelia.ChartXAxis")]
	[PageDesigner(typeof(ChartAxisControlDesigner))]
	public class ChartXAxis : ChartAxis
	{

		#region Constants: Private

		/// <summary>
		/// Metadata key read by ApplyMetaDataValue and written by WriteMetaData; both must agree.
		/// </summary>
		private const string LocationPropertyName = "FV1";

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Fallback returned when ViewState holds no location, and the value against which copying
		/// and writing compare.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected ChartXAxisLocation _defaultLocation = ChartXAxisLocation.Bottom;

		#endregion

		#region Constructors: Public

		public ChartXAxis() {
		}

		public ChartXAxis(ChartXAxis source) : base(source) {
			// Copies only a non-default location, so an axis left at Bottom keeps no ViewState
			// entry.
			if (source.Location != _defaultLocation) {
				Location = source.Location;
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "chartxaxis";
			}
		}

		/// <summary>
		/// Устанавливает или возвращает расположение оси.
		/// </summary>
		[DefaultValue(ChartXAxisLocation.Bottom)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual ChartXAxisLocation Location {
			get {
				// A null entry means the location was never set, so the default is returned.
				object value = ViewState["Location"];
				if (value != null) {
					return (ChartXAxisLocation)value;
				}
				return _defaultLocation;
			}
			set {
				ViewState["Location"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own keys first; this override adds only the location key.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case LocationPropertyName :
					Location = reader.GetEnumValue<ChartXAxisLocation>();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// The default is passed alongside the value for the client configuration writer.
			writer.WriteValue("location", Location, _defaultLocation);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(LocationPropertyName, Location, _defaultLocation);
		}

		public override object Clone() {
			return new ChartXAxis(this);
		}

		/// <summary>
		/// Устанавливает положение оси.
		/// </summary>
		/// <param name="location">Положение оси</param>
		public void SetLocation(ChartXAxisLocation location) {
			// Only queues a client call and does not change the server-side Location. For example,
			// Bottom becomes setLocation("Bottom") on the client object.
			this.ScriptManager.AddScript("{0}.setLocation({1});", new object[] {ClientID, Json.Serialize(location.ToString())});
		}

		#endregion
	}

	#endregion
}
