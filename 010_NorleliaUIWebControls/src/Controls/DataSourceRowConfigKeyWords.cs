/*
 * Holds, as string constants, the property names that a data source row configuration uses for
 * column icons, links, a resource name, backgrounds and custom column text, so every reader and
 * writer of that configuration spells each key the same way.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using


	#endregion

	#region Class: DataSourceRowConfigKeyWords

	public class DataSourceRowConfigKeyWords
	{
		#region Constants: Public
		public const string ColumnIconsPropertyName = "columnIcons";
		public const string FirstColumnIconsPropertyName = "firstColumnIcons";
		public const string ColumnDisplayOnlyIconsPropertyName = "columnDisplayOnlyIcons";
		public const string LinksPropertyName = "links";
		public const string ResourceNamePropertyName = "resourceName";
		public const string BackgroundPropertyName = "background";
		public const string RowColumnsBackgroundPropertyName = "columnsBackground";
		public const string RowColumnCustomText = "columnCustomText";
		public const string RowColumnsCustomText = "columnsCustomText";
		#endregion
	}
	#endregion
}
