/*
 * Subclass adding no members; it serves as the SubFilters type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	#region Class: FiltersResponce

	[DataContract]
	public class FiltersResponce : FilterResponce
	{
	}

	#endregion
}
