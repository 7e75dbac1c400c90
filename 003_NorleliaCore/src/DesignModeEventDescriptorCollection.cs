/*
 * Event descriptor collection whose only addition to its base is the event-specific resource key
 * set in the constructor.
 */
namespace Norlelia.Core
{
	#region Class: DesignModeEventDescriptorCollection

	/// <summary>
	/// Коллекция дескрипторов событий.
	/// </summary>
	public class DesignModeEventDescriptorCollection : DesignModeItemDescriptorCollection<DesignModeEventDescriptor>
	{
		public DesignModeEventDescriptorCollection()
		{
			this._notFoundByNameResourceItemName = "DesignModeEventDescriptorCollection.Exception.EventByNameNotFound";
		}
	}

	#endregion

}
