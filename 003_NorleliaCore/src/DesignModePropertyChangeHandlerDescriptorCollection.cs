namespace Norlelia.Core
{
	using Norlelia.Core.Configuration;

	#region Class: DesignModePropertyChangeHandlerDescriptorCollection

	/// <summary>
	/// Коллекция обработчиков действий при изменении свойств.
	/// </summary>
	public class DesignModePropertyChangeHandlerDescriptorCollection :
			BaseDesignModeDescriptorCollection<DesignModePropertyChangeHandlerDescriptor>
	{

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DesignModePropertyChangeHandlerDescriptorCollection"/>.
		/// </summary>
		public DesignModePropertyChangeHandlerDescriptorCollection()
		{
			_notFoundByNameResourceItemName =
				"DesignModePropertyChangeHandlerDescriptorCollection.Exception.PropertyChangeHandlerByNameNotFound";
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DesignModePropertyChangeHandlerDescriptorCollection" />.
		/// </summary>
		/// <param name="collection">Экземпляр класса <see cref="DesignModePropertyChangeHandlerDescriptorCollection"/>, который необходимо скопировать.</param>
		public DesignModePropertyChangeHandlerDescriptorCollection(DesignModePropertyChangeHandlerDescriptorCollection collection): this()
		{
			// Copy constructor: chaining to this() sets the not-found resource key before the
			// items are added.
			foreach (DesignModePropertyChangeHandlerDescriptor designModePropertyChangeHandlerDescriptor in collection)
			{
				// Each descriptor is wrapped in a new instance built from the source, so the copy
				// holds its own descriptors rather than references to the source collection's
				// items.
				Add(new DesignModePropertyChangeHandlerDescriptor(designModePropertyChangeHandlerDescriptor));
			}
		}

		#endregion

	}

	#endregion
}
