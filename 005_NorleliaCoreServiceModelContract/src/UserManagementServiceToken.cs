namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Класс описывает данные, необходимые для регистрации пользователя на сервере аутентификации. 
	/// </summary>
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel/")]
	public class UserManagementServiceToken
	{

		/// <summary>
		/// Имя потльзователя
		/// </summary>
		[DataMember]
		public string FirstName { get; set; }

		/// <summary>
		/// Фамилия пользователя
		/// </summary>
		[DataMember]
		public string Surname { get; set; }

		/// <summary>
		/// Отчество пользователя
		/// </summary>
		[DataMember]
		public string AdditionalName { get; set; }

		/// <summary>
		/// Дата рождения пользователя
		/// </summary>
		[DataMember]
		public string BirthDate { get; set; }

		/// <summary>
		/// Адрес электронной почты пользователя
		/// </summary>
		[DataMember]
		public string Email { get; set; }

		/// <summary>
		/// Номер телефона пользователя
		/// </summary>
		[DataMember]
		public string MobilePhone { get; set; }

		/// <summary>
		/// Пароль пользователя
		/// </summary>
		[DataMember]
		public string Password { get; set; }

		/// <summary>
		/// Id кода верификации
		/// </summary>
		[DataMember]
		public string VerificationCodeId { get; set; }

		/// <summary>
		/// Введенный код верификации
		/// </summary>
		[DataMember]
		public string EnteredCode { get; set; }

		/// <summary>
		/// Id торговой организации (только для торговых организаций и риелторов)
		/// </summary>
		[DataMember]
		public string AccountId { get; set; }

		/// <summary>
		/// Рабочее пространство, в котороре будет создан пользователь
		/// </summary>
		[DataMember]
		public string Workspace { get; set; }
	}
}
