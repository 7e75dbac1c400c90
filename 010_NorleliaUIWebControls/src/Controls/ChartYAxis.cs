/*
 * Represents a chart's Y axis and adds a location setting to the base axis. The location is kept
 * in ViewState; when unset it falls back to _defaultLocation. It is written to metadata under its
 * own key, sent in the client configuration, and can be changed on the client through a queued
 * script call. Copies made by the constructor or Clone carry the location only when it differs
 * from that fallback.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Common.Json;
using Norlelia.UI.WebControls.Utilities.Json;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ChartYAxis

	/// <summary>
	/// Предоставляет элементы управления оси Y диаграммы.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ChartYAxis")]
	[DesignModeProperty(Name = "Location", UsageType = DesignModeUsageType.Server, MetaPropertyName = "FX1",
		DefValue = ChartYAxisLocation.Left, Group = "Appearance", FormatType = DesignModePropertyScriptFormatType.None,
		Position = 1)]
	[PageDesigner(typeof(ChartAxisControlDesigner))]
	public class ChartYAxis : ChartAxis
	{

		#region Constants: Private

		/// <summary>
		/// Shared by ApplyMetaDataValue and WriteMetaData, so reading and writing use the same key.
		/// </summary>
		private const string LocationPropertyName = "FX1";

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Has no initializer, so it holds the enum's zero value. Both the ViewState fallback and
		/// the default comparisons use this field.
		/// </summary>
		[CLSCompliant(false)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected ChartYAxisLocation _defaultLocation;

		#endregion

		#region Constructors: Public

		public ChartYAxis() {
		}

		public ChartYAxis(ChartYAxis source) : base(source) {
			// A location equal to the fallback is not copied, which keeps the new axis's ViewState
			// free of default entries.
			if (source.Location != _defaultLocation) {
				Location = source.Location;
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "chartyaxis";
			}
		}

		/// <summary>
		/// Устанавливает или возвращает расположение оси.
		/// </summary>
		[DefaultValue(ChartYAxisLocation.Left)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual ChartYAxisLocation Location {
			get {
				object value = ViewState["Location"];
				// Null means no location has been set on this instance.
				if (value != null) {
					return (ChartYAxisLocation)value;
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
			// Base keys are applied first; only the location key is handled here.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case LocationPropertyName :
					Location = reader.GetEnumValue<ChartYAxisLocation>();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// The fallback is supplied with the value when writing the client configuration.
			writer.WriteValue("location", Location, _defaultLocation);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(LocationPropertyName, Location, _defaultLocation);
		}

		public override object Clone() {
			return new ChartYAxis(this);
		}

		/// <summary>
		/// Устанавливает положение оси.
		/// </summary>
		/// <param name="location">Положение оси</param>
		public void SetLocation(ChartYAxisLocation location) {
			// Sends the enum name as a JSON string to the client setLocation method, e.g. Left
			// becomes setLocation("Left"). The server-side Location is left unchanged.
			ScriptManager.AddScript("{0}.setLocation({1});", new object[] {ClientID, Json.Serialize(location.ToString())});
		}

		#endregion
	}

	#endregion
}
