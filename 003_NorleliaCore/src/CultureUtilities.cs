namespace Norlelia.Core
{
	using System.Globalization;
	using System.Linq;
	using System.Web;
	using System.Web.Security;
	using Norlelia.Common;

	/// <summary>
	/// Class represent utility methods for culture validation and management.
	/// </summary>
	public static class CultureUtilities
	{

		/// <summary>
		/// Return culture without priority value.
		/// </summary>
		/// <param name="contextCulture">Culture code in HTTP header <see cref="HttpRequest.UserLanguages"/></param>
		/// <returns>Returns tag culture value without priority value.</returns>
		public static string GetCultureWithoutPriority(string contextCulture) {
			// Accept-Language entries look like "en-US;q=0.8"; splitting on ';' keeps "en-US". A
			// string without ';' is returned unchanged.
			return contextCulture.Split(';')[0];
		}

		/// <summary>
		/// Tries to create specific culture.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <returns>Specific culture of a culture tag.</returns>
		public static CultureInfo TryCreateSpecificCulture(string culture) {
			// A tag unknown to the runtime yields null instead of an exception, so callers can
			// skip it and try the next one.
			try {
				string cultureWithourPriority = GetCultureWithoutPriority(culture);
				return CultureInfo.CreateSpecificCulture(cultureWithourPriority);
			} catch (CultureNotFoundException) {
				return null;
			}
		}

		/// <summary>
		/// Returns context culture. If context culture enabled in the system, else user culture.
		/// </summary>
		/// <param name="userLanguages">Context languages <see cref="HttpRequest.UserLanguages"/>.</param>
		/// <param name="defaultCulture">User culture.</param>
		/// <returns>Selected culture.</returns>
		public static CultureInfo GetPriorityContextCulture(string[] userLanguages, CultureInfo defaultCulture) {
			if (userLanguages.IsNullOrEmpty()) {
				return defaultCulture;
			}
			// Entries are tried in the order the browser sent them, and the first culture known to
			// GeneralResourceStorage wins.
			foreach (string lang in userLanguages) {
				// A neutral tag such as "en" is widened to a specific culture, so it can match a
				// stored culture like "en-US".
				CultureInfo loopCulture = TryCreateSpecificCulture(GetCultureWithoutPriority(lang));
				if (loopCulture != null && GeneralResourceStorage.Cultures.Contains(loopCulture)) {
					return loopCulture;
				}
			}
			return defaultCulture;
		}

		/// <summary>
		/// Check user culture and possible <see cref="CultureInfo"/> culture store it in general storage.
		/// </summary>
		/// <param name="userLanguages">Context languages <see cref="HttpRequest.UserLanguages"/>.</param>
		/// <param name="userCulture">User culture in user authenticated cookies.</param>
		/// <returns>Resulting culture</returns>
		public static CultureInfo SetContextCultureToGeneralStorage(string[] userLanguages,
				CultureInfo userCulture) {
			// A null language list means no browser preference, so the user's culture is kept as
			// is.
			CultureInfo resultCulture = userLanguages == null
				? userCulture
				: GetPriorityContextCulture(userLanguages, userCulture);
			// The chosen culture is stored globally, so later resource lookups use it.
			GeneralResourceStorage.CurrentCulture = resultCulture;
			return resultCulture;
		}

		/// <summary>
		/// Get user culture from authentication cookies.
		/// </summary>
		/// <param name="context">Current http context.</param>
		/// <returns>Authenticated user culture. Null if user not logged.</returns>
		public static CultureInfo GetUserCultureFromAuthCookie(HttpContext context) {
			HttpCookie cookie = context.Request.Cookies[FormsAuthentication.FormsCookieName];
			if (cookie != null && cookie.Value.IsNotEmpty()) {
				var ticket = FormsAuthentication.Decrypt(cookie.Value);
				if (ticket != null) {
					var authData = AuthData.FromString(ticket.UserData);
					// An invariant culture in the ticket counts as unset, so null is returned and
					// the caller falls back to its default.
					if (authData != null && !Equals(authData.UserCulture, CultureInfo.InvariantCulture)) {
						return authData.UserCulture;
					}
				}
			}
			return null;
		}

	}
}
