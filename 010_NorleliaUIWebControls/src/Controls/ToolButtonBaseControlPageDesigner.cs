/*
 * Declares the page-schema designer for toolbar buttons, which extends the simple control designer
 * by registering menu control types as dependences of a button.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives


	#endregion

	/// <summary>
	/// Представляет объект-дизайнер схемы страницы панели инструментов.
	/// </summary>
	/// <seealso cref="PageSchemaSimpleControlDesigner"/>
	public class ToolButtonBaseControlPageDesigner : PageSchemaSimpleControlDesigner {

		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);
			// After the inherited dependences are added, each of the three menu control types is
			// looked up by name and registered with a many-to-many dependence.
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("MenuItem"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("MenuSeparator"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("CheckMenuItem"), PageSchemaControlTypeDependenceType.ManyToMany));
		}

		#endregion

	}

}
