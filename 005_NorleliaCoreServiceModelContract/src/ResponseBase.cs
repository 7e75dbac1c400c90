namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Класс описывает результат обработки клиентского запроса, отправленного на сервер  приложения.
	/// </summary>
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel/")]
	public class ResponseBase
	{
		/// <summary>
		/// Parameterless constructor for serializers; the code keeps its default of 1.
		/// </summary>
		public ResponseBase() { }
		public ResponseBase(int code, string message) {
			Code = code;
			Message = message;
		}

		/// <summary>
		/// Код операции.
		/// </summary>
		private int _code = 1;

		[DataMember]
		public int Code {
			get {
				return _code;
			}
			set {
				_code = value;
			}
		}

		/// <summary>
		/// Статус выполнения операции.
		/// </summary>
		[DataMember]
		public string Message { get; set; }
	}
}
