/*
 * Fills the manager's item collection from the configuration section. Each configured element
 * becomes one item, added in section order. A null or empty section adds nothing.
 */
namespace Norlelia.UI.WebControls {

	#region Using Directives

	using Norlelia.Core;

	#endregion

	public class PageSchemaControlTypeManagerItemCollection : ManagerItemCollection<PageSchemaControlTypeManagerItem> {

		public void InitializeItems(PageSchemaControlTypeConfigurationSection pageSchemaControlTypes) {
			if (pageSchemaControlTypes != null && pageSchemaControlTypes.PageSchemaControlTypes.Count > 0) {
				for (int i = 0; i < pageSchemaControlTypes.PageSchemaControlTypes.Count; i++) {
					// The elements' caption and groupCaption attributes are not copied. Captions
					// come from the keys that the Name and GroupName setters build.
					Add(new PageSchemaControlTypeManagerItem() {
						UId = pageSchemaControlTypes.PageSchemaControlTypes[i].Id,
						Name = pageSchemaControlTypes.PageSchemaControlTypes[i].Name,
						TypeName = pageSchemaControlTypes.PageSchemaControlTypes[i].TypeName,
						GroupName = pageSchemaControlTypes.PageSchemaControlTypes[i].GroupName,
						GeneratorTypeName = pageSchemaControlTypes.PageSchemaControlTypes[i].GeneratorTypeName
					});
				}
			}
		}
	}

}
