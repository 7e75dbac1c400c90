namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Класс описывает данные, необходимые для пользовательской аутентификации на сервере приложения, 
	/// а также для аутентификации восстановления или сброса пароля.
	/// </summary>
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel/")]
	public class AuthToken
	{
		/// <summary>
		/// Имя учетной записи пользователя, используемое для входа в приложение.
		/// </summary>
		[DataMember]
		public string UserName {get; set;}
		
		/// <summary>
		/// Пароль пользователя для входа в приложение.
		/// </summary>
		[DataMember]
		public string UserPassword {get; set;}
		
		/// <summary>
		/// Рабочее пространство, в которое осуществляется вход в приложение.
		/// </summary>
		[DataMember]
		public string WorkspaceName {get; set;}
		
		/// <summary>
		/// Смещение часового пояса в минутах, относительно GMT (Greenwich mean time).
		/// </summary>
		[DataMember]
		public int TimeZoneOffset {get; set;}
		
		/// <summary>
		/// Язык интерфейса пользователя.
		/// </summary>
		[DataMember]
		public string Language {get; set;}
		
		/// <summary>
		/// Новый пароль пользователя для аутентификации восстановления или сброса.
		/// </summary>
		[DataMember]
		public string NewUserPassword {get; set;}
		
		/// <summary>
		/// Подтверждение  нового пароля пользователя для аутентификации восстановления или сброса.
		/// </summary>
		[DataMember]
		public string ConfirmUserPassword {get; set;}
		
		/// <summary>
		/// Режим аутентификации.
		/// </summary>
		[DataMember]
		public string PasswordRecoveryMode {get; set;}
	}
}
