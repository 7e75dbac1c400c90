/*
 * Extends a page schema designer's dependence collection with two control types, each looked up by
 * name and linked many-to-many.
 */
namespace Norlelia.UI.WebControls.Controls
{

	public class FilterEditToolsPageDesigner : PageSchemaSimpleControlDesigner
	{

		#region Constructors: Public
		
		/// <summary>
		/// Инициализирует новый экземпляр класса.
		/// </summary>
		public FilterEditToolsPageDesigner()
		{
		}
		
		#endregion
		
		#region Methods: Protected
		
		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection)
		{
			// The inherited dependences are added first, so the Button and Spacer entries come
			// after them in the collection.
			base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("Button"),
				PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("Spacer"),
				PageSchemaControlTypeDependenceType.ManyToMany));
		}
		
		#endregion
	}

}
