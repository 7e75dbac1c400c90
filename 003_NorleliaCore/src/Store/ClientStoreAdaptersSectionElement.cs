namespace Norlelia.Core.Store
{
	using System.Configuration;

	/// <summary>
	/// Описывает хранилище, зарегистрированное на стороне клиента.
	/// </summary>
	public class ClientStoreAdaptersSectionElement : ConfigurationElement
	{
		#region Properties: Public

		/// <summary>
		/// Тип хранилища-клиента.
		/// </summary>
		[ConfigurationProperty("clientType", IsRequired = true)]
		public string ClientAdapterType {
			get {
				return (string)this["clientType"];
			}
			set {
				this["clientType"] = value;
			}
		}

		/// <summary>
		/// Название уровня для хранилища-клиента.
		/// </summary>
		[ConfigurationProperty("levelName", IsRequired = true)]
		public string LevelName {
			get {
				return (string)this["levelName"];
			}
			set {
				this["levelName"] = value;
			}
		}

		/// <summary>
		/// Параметры конфигурации, вынесенные в отдельный блок.
		/// </summary>
		[ConfigurationProperty("parameters")]
		public ParameterElementCollection Parameters {
			get {
				return (ParameterElementCollection)this["parameters"];
			}
			set {
				this["parameters"] = value;
			}
		}

		#endregion
	}
}
