using System;

namespace Norlelia.UI.WebControls.Controls {

	#region Class: FilterEditToolsCollection

	/// <summary>
	/// The tools of a filter edit (buttons and spacers beside the filters): a tools collection of layout controls
	/// with the filter edit's page designer.
	/// </summary>
	[PageDesigner(typeof(FilterEditToolsPageDesigner))]
	public class FilterEditToolsCollection : MultiLevelTabsToolsCollection
	{
	}

	#endregion

}
