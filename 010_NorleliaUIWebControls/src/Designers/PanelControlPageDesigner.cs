namespace Norlelia.UI.WebControls.Designers
{
	#region Namespaces::System

	using System;

	#endregion

	#region Namespaces::Norlelia::UI

	using Norlelia.UI.WebControls.Controls;

	#endregion

	/// <summary>
	/// Дизайнер страницы для базового контрола W-контролов.
	/// </summary>
	public class PanelControlPageDesigner : PageSchemaSimpleControlDesigner
	{

		#region Properties: Public

		/// <summary>
		/// Основной тип для отображения представления в дизайнере.
		/// </summary>
		public override Type ControlDesignType {
			// The designer renders this control using the Portal type as its design-time view.
			get {
				return typeof(Portal);
			}
		}
		#endregion
	}
}
