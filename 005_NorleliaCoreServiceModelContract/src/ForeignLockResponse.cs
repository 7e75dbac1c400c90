namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Ответ на запрос получения информации о чужой блокировке.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ForeignLockResponse : BaseResponse
	{
		/// <summary>
		/// Уровень блокировки объекта методдрайвера базы данных.
		/// </summary>
		[DataMember(Name = "modificationForbidLevel")]
		public ModificationForbidLevel ModificationForbidLevel { get; set; }

		/// <summary>
		/// Сообщение об ошибке.
		/// </summary>
		[DataMember(Name = "message")]
		public string Message { get; set; }
	}
}
