using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{

#region Class: GetIsAuthenticatedResponse

	/// <summary>
	/// Ответ сервиса о результатах проверки аутентификации пользователя.
	/// </summary>
	[Serializable]
	[DataContract]
	public class GetIsAuthenticatedResponse : BaseResponse {

		/// <summary>
		/// Флаг, указывающий, аутентифицирован ли пользователь.
		/// </summary>
		[DataMember(Name = "isAuthenticated")]
		public bool IsAuthenticated { get; set; }

	}

#endregion

}
