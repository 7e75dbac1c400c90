/*
 * Records that a page control type has a dependent child control type, with the kind of dependence
 * given by PageSchemaControlTypeDependenceType; the collection adds nothing to the base
 * Collection.
 */
namespace Norlelia.UI.WebControls
{
	#region Class: PageSchemaControlTypeDependence

	public class PageSchemaControlTypeDependence
	{
		/// <summary>
		/// Both values are fixed at construction and exposed read-only.
		/// </summary>
		public PageSchemaControlTypeDependence(PageSchemaControlType childType, PageSchemaControlTypeDependenceType type)
		{
			_childType = childType;
			_type = type;
		}

		private readonly PageSchemaControlType _childType;
		public PageSchemaControlType ChildType
		{
			get 
			{ 
				return _childType; 
			}
		}

		private readonly PageSchemaControlTypeDependenceType _type;
		public PageSchemaControlTypeDependenceType Type
		{
			get 
			{ 
				return _type; 
			}
		}
	}

	#endregion

	#region Class: PageSchemaControlTypeDependenceCollection

	public class PageSchemaControlTypeDependenceCollection: System.Collections.ObjectModel.Collection<PageSchemaControlTypeDependence>
	{
	}

	#endregion
}
