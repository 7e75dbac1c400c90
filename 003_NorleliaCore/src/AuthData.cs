namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	/// <summary>
	/// Класс, содержащий информацию о пользователе.
	/// </summary>
	public class AuthData
	{

		/// <summary>
		/// Список клэймов пользователя.
		/// </summary>
		public Dictionary<string, object> ClaimList { get; set; }

		/// <summary>
		/// Имя пользователя.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Пароль пользователя.
		/// </summary>
		public string UserPassword { get; set; }

		/// <summary>
		/// Culture текущего пользователя.
		/// </summary>
		public CultureInfo UserCulture { get; set; }

		/// <summary>
		/// Защищенная область, к которой принадлежит пользователь.
		/// </summary>
		public string ProviderName { get; set; }

		/// <summary>
		/// Рабочая область, к которой принадлежит пользователь.
		/// </summary>
		public string WorkspaceName { get; set; }

		/// <summary>
		/// Смещение часового пояса.
		/// </summary>
		public int? TimeZoneOffset { get; set; }

		/// <summary>
		/// Признак "Запомнить меня".
		/// </summary>
		public bool StaySignedIn { get; set; }

		/// <summary>
		/// Ссылка перезагрузки.
		/// </summary>
		public string RedirectLink { get; set; }

		/// <summary>
		/// Тип сессии, в которой авторизуется пользователь
		/// </summary>
		public UserType UserType { get; set; }

		/// <summary>
		/// Хэш информации о различиях между сессиями.
		/// </summary>
		public string UserStateHash { get; set; }

		/// <summary>
		/// Преобразует данные из строки <paramref name="strAuthData"/> и возвращает полученный
		/// объект AuthData.
		/// </summary>
		/// <param name="strAuthData">Входная строка, содержащая данные пользователя.</param>
		/// <returns>Объект AuthData.</returns>
		public static AuthData FromString(string strAuthData) {
			// Returns null for empty input, fewer than six parts, or an offset or flag that does
			// not parse. An unknown culture or user type throws instead.
			if (string.IsNullOrEmpty(strAuthData)) {
				return null;
			}
			// The layout follows ToString:
			// name##workspace##culture##offset##provider##staySignedIn##redirect##userType##hash.
			// With 9 parts, redirect is arr[6], user type arr[7] and hash arr[8].
			var arr = strAuthData.Split(new[] { "##" }, StringSplitOptions.None);
			int len = arr.Length;
			if (len >= 6) {
				// count shifts the trailing fields back by one when the hash field is present.
				// With 8 parts and no hash, redirect and user type are still arr[6] and arr[7].
				int count = len == 9 ? 1 : 0;
				var authData = new AuthData {
					UserName = arr[0],
					WorkspaceName = arr[1],
					UserCulture = new CultureInfo(arr[2]),
					ProviderName = arr[4],
					RedirectLink = arr[len - 2 - count],
					UserType = (UserType)Enum.Parse(typeof(UserType), arr[len - 1 - count])
				};
				if (len == 9) {
					authData.UserStateHash = arr[len - count];
				}
				if (!string.IsNullOrEmpty(arr[3])) {
					int timeZoneOffset;
					if (!int.TryParse(arr[3], out timeZoneOffset)) {
						return null;
					}
					authData.TimeZoneOffset = timeZoneOffset;
				}
				bool staySignedIn;
				if (!bool.TryParse(arr[5], out staySignedIn)) {
					return null;
				}
				authData.StaySignedIn = staySignedIn;
				return authData;
			}
			return null;
		}

		/// <summary>
		/// Представляет объект в виде строки.
		/// </summary>
		/// <returns>Строка - объект AuthData.</returns>
		public override string ToString() {
			// A null culture is written as an empty part so the field positions stay fixed. An
			// empty culture name gives the invariant culture when read back.
			string cultureName = UserCulture == null ? string.Empty : UserCulture.Name;
			// The user type is written as its number. Enum.Parse in FromString accepts either the
			// number or the name.
			return string.Concat(UserName, "##", WorkspaceName, "##", cultureName, "##",
				TimeZoneOffset, "##", ProviderName, "##", StaySignedIn.ToString(), "##",
				RedirectLink, "##", ((int)UserType).ToString(), "##", UserStateHash);
		}
	}
}
