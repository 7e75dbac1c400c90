namespace Norlelia.Core.Store
{
	using System.Configuration;

	/// <summary>
	/// Описывает коллекцию хранилищ, зарегистрированных на стороне клиента.
	/// </summary>
	public class ClientStoreAdaptersSectionCollection : ConfigurationElementCollection
	{
		#region Properties: Protected

		/// <summary>
		/// Возвращает имя элемента коллекции конфигурации.
		/// </summary>
		protected override string ElementName {
			get {
				return "clientStoreAdapter";
			}
		}

		/// <summary>
		/// При переопределении в производном классе возвращает тип коллекции конфигурации.
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType {
			get {
				// With BasicMap, entries are plain clientStoreAdapter elements without add, remove
				// or clear directives.
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		#endregion

		#region Indexers: Public

		/// <summary>
		/// Возвращает элемент хранилища, зарегистрированного на стороне клиента, по имени.
		/// </summary>
		public ClientStoreAdaptersSectionElement this[string name] {
			get {
				return (ClientStoreAdaptersSectionElement)BaseGet(name);
			}
			set {
				// Setting by name replaces the element, because BaseAdd would fail on a duplicate
				// key.
				var element = BaseGet(name);
				if (element != null) {
					BaseRemove(element);
				}
				BaseAdd(value);
			}
		}

		/// <summary>
		/// Возвращает элемент хранилища, зарегистрированного на стороне клиента, по индексу.
		/// </summary>
		public ClientStoreAdaptersSectionElement this[int index] {
			get {
				return (ClientStoreAdaptersSectionElement)BaseGet(index);
			}
			set {
				// Setting by index replaces the element at that position instead of inserting a
				// new one before it.
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// При переопределении в производном классе создает новый конфигурационный элемент.
		/// </summary>
		protected override ConfigurationElement CreateNewElement() {
			return new ClientStoreAdaptersSectionElement();
		}

		/// <summary>
		/// При переопределении в производном классе получает элемент для указанного конфигурационного 
		/// элемента, когда предоставляется конфигурационный элемент.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element) {
			// Elements are keyed by level name, so at most one adapter can be registered per
			// level.
			return ((ClientStoreAdaptersSectionElement)element).LevelName;
		}

		#endregion
	}
}
