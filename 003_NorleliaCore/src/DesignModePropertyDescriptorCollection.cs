/*
 * Holds property descriptors, either empty or as a deep copy of another collection, where each
 * descriptor and its child properties are copied through the descriptor's copy constructor.
 */
namespace Norlelia.Core
{

	#region Class: DesignModePropertyDescriptorCollection

	/// <summary>
	/// Collection of property descriptors.
	/// </summary>
	public class DesignModePropertyDescriptorCollection : DesignModeItemDescriptorCollection<DesignModePropertyDescriptor>
	{

		#region Constructors: Public

		public DesignModePropertyDescriptorCollection() {
			_notFoundByNameResourceItemName = "DesignModePropertyDescriptorCollection.Exception.PropertyByNameNotFound";
		}

		/// <summary>
		/// Chains to the parameterless constructor so the copy keeps the same not-found message
		/// resource.
		/// </summary>
		public DesignModePropertyDescriptorCollection(DesignModePropertyDescriptorCollection collection) : this() {
			foreach (DesignModePropertyDescriptor descriptor in collection) {
				Add(new DesignModePropertyDescriptor(descriptor));
			}
		}

		#endregion

	}

	#endregion

}
