namespace Norlelia.Tools.MSWordReportDesigner
{
	using Microsoft.Office.Tools;

	/// <summary>
	/// The add-in, its ribbons and the host's factory, as the add-in's classes reach them.
	/// </summary>
	internal static class Globals
	{
		#region Properties: Internal

		internal static ThisAddIn ThisAddIn { get; set; }

		internal static ThisRibbonCollection Ribbons { get; set; }

		internal static Factory Factory { get; set; }

		#endregion
	}
}
