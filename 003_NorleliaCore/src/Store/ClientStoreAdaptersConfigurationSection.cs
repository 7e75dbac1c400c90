namespace Norlelia.Core.Store
{
	using System.Configuration;

	/// <summary>
	/// Описывает секцию конфигурации для хранилищ, зарегистрированных на стороне клиента.
	/// </summary>
	public class ClientStoreAdaptersConfigurationSection : ConfigurationSection
	{
		#region Fields: Private

		/// <summary>
		/// Свойство секции конфигурации для хранилищ, зарегистрированных на стороне клиента.
		/// </summary>
		private static readonly ConfigurationProperty _clientStoreAdaptersProperty =
			new ConfigurationProperty(string.Empty, typeof(ClientStoreAdaptersSectionCollection), null,
				ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired);

		/// <summary>
		/// Список свойств секции конфигурации для хранилищ, зарегистрированных на стороне клиента.
		/// </summary>
		private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Получает коллекцию свойств, описывающих данный объект конфигурационного элемента.
		/// </summary>
		protected override ConfigurationPropertyCollection Properties {
			get {
				return _properties;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Хранилища, зарегистрированные на стороне клиента.
		/// </summary>
		public ClientStoreAdaptersSectionCollection StoreAdapters {
			get {
				return (ClientStoreAdaptersSectionCollection)this[_clientStoreAdaptersProperty];
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Инициализирует список свойств секции конфигурации.
		/// </summary>
		private static ConfigurationPropertyCollection InitializeProperties() {
			return new ConfigurationPropertyCollection {
				_clientStoreAdaptersProperty
			};
		}

		#endregion
	}
}
