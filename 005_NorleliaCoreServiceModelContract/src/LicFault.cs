namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Тип исключительной ситуации для лицензирования функционала
	/// </summary>
	[DataContractAttribute]
	public class LicFault
	{

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр с указанным сообщением об ошибке.
		/// </summary>
		public LicFault (string message) {
			// DataContractSerializer writes the private field, so Message is not serialized a
			// second time.
			_message = message;
		}

		#endregion

		#region Fields: Private
		/// <summary>
		/// Сообщение об ошибке.
		/// </summary>
		[DataMember]
		private string _message;
		#endregion

		#region Properties: Public
		/// <summary>
		/// Получает или задает сообщение об ошибке.
		/// </summary>
		public string Message {
			get {
				return _message;
			}
			set {
				_message = value;
			}
		}
		#endregion
	}
}
