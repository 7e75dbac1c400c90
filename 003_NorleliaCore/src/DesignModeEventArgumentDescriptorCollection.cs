/*
 * Descriptor collection for event arguments that sets its own not-found resource key and can be
 * built as a copy of another collection.
 */
namespace Norlelia.Core
{
	using Norlelia.Core.Configuration;

	#region Class: DesignModeEventArgumentDescriptorCollection

	/// <summary>
	/// Коллекция дескрипторов аргументов событий.
	/// </summary>
	public class DesignModeEventArgumentDescriptorCollection :
			BaseDesignModeDescriptorCollection<DesignModeEventArgumentDescriptor>
	{

		#region Constructors: Public

		public DesignModeEventArgumentDescriptorCollection()
		{
			_notFoundByNameResourceItemName =
				"DesignModeEventArgumentDescriptorCollection.Exception.EventArgumentByNameNotFound";
		}

		/// <summary>
		/// Chains to the parameterless constructor first so the resource key is set before copying.
		/// Passing a null collection makes the foreach throw.
		/// </summary>
		public DesignModeEventArgumentDescriptorCollection(DesignModeEventArgumentDescriptorCollection collection): this()
		{
			foreach (DesignModeEventArgumentDescriptor designModeEventArgumentDescriptor in collection)
			{
				// Each entry is copied into a new descriptor, so the two collections never share
				// descriptor objects.
				Add(new DesignModeEventArgumentDescriptor(designModeEventArgumentDescriptor));
			}
		}

		#endregion

	}

	#endregion
}
