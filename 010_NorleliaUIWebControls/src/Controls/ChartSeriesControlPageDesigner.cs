/*
 * Designer for a chart's series page, which cannot be removed. The first read of
 * DependenceCollection adds a many-to-many dependence on the "ChartSeries" control type on top of
 * the base dependences.
 */
namespace Norlelia.UI.WebControls.Controls
{
    /// <summary>
    ///		Класс дизайнера страниц серий диаграммы.
    /// </summary>
    public class ChartSeriesControlPageDesigner : PageSchemaSimpleControlDesigner
    {
        public override bool IsRemovable {
            get {
                return false;
            }
        }

        protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
            base.InitializeDependenceCollection(dependenceCollection);
            dependenceCollection.Add(new PageSchemaControlTypeDependence(
                PageSchemaControlTypeManager.GetInstanceByName("ChartSeries"), PageSchemaControlTypeDependenceType.ManyToMany));
        }
    }
}
