/*
 * Group descriptor collection over the shared base. Its only code is the constructor, which
 * assigns a group-specific resource key to the inherited field.
 */
namespace Norlelia.Core
{
	using Norlelia.Core.Configuration;

	#region Class: DesignModeGroupDescriptorCollection

	/// <summary>
	/// Коллекция дескрипторов групп.
	/// </summary>
	public class DesignModeGroupDescriptorCollection : BaseDesignModeDescriptorCollection<DesignModeGroupDescriptor>
	{

		#region Constructors: Public

		public DesignModeGroupDescriptorCollection() {
			_notFoundByNameResourceItemName = "DesignModeGroupDescriptorCollection.Exception.GroupByNameNotFound";
		}

		#endregion

	}

	#endregion

}
