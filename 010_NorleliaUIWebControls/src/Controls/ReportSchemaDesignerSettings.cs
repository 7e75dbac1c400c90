namespace Norlelia.UI.WebControls.Controls
{
	using System;

	/// <summary>
	/// Определяет схему компонета "Дизайнер отчетов" в конфигураторе приложения.
	/// </summary>
	public class ReportSchemaDesignerSettings : BaseDesignerSettings
	{
		/// <summary>
		/// Определяет уникальный идентификатор схемы.
		/// </summary>
		private readonly Guid _uid = new Guid("{7C08E1F3-2109-44BA-A945-ADE13F53E10C}");

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ReportSchemaDesignerSettings"/>.
		/// </summary>
		public ReportSchemaDesignerSettings() {
			// The caption is resolved from resources by manager and item name, not stored as text.
			CaptionResourceManagerName = "Norlelia.WebApp";
			CaptionResourceItemName = "ReportSchemaDesignerSettings.Caption";
		}

		/// <summary>
		/// Gets уникальный идентификатор схемы.
		/// </summary>
		public override Guid UId {
			get {
				return _uid;
			}
		}
	}
}
