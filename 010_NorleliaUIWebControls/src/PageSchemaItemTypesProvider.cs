/*
 * Fills the caller's collection with the runtime types of the control types registered with the
 * page schema manager, resolving each one from its stored type name.
 */
namespace Norlelia.UI.WebControls
{
	#region Class: PageSchemaItemTypesProvider

	/// <summary>
	/// Класс отвечает за инициализацию списка типов для управляющих элементов схем страниц.
	/// </summary>
	public class PageSchemaItemTypesProvider
	{

		#region Methods: Public

		public static void GetMixedCollectionItemTypes(Core.Configuration.SysWorkspace workspace,
				System.Collections.Generic.ICollection<System.Type> itemTypes) {
			var schemaManager = workspace.SchemaManagerProvider
				.GetManager("PageSchemaManager") as PageSchemaManager;
			foreach (var item in schemaManager.PageSchemaControlTypeManager.GetItems()){
				// Type.GetType returns null rather than throwing when the name cannot be resolved.
				var itemType = System.Type.GetType(item.TypeName);
				if (itemType == null) {
					// Stops at the first unresolved name, and types added before it stay in the
					// collection.
					throw new System.TypeLoadException(string.Format(
						new Common.LocalizableString("Norlelia.Common", "Exception.TypeLoadException"),
						item.TypeName));
				}
				itemTypes.Add(itemType);
			}
		}

		#endregion
	}
	#endregion
}
