/*
 * Contract for choosing legacy or modern cookie and CSRF names after one-time initialization.
 */
namespace Norlelia.Common.CookieSettings
{
	internal interface ICookieSettingsProvider
	{
		string CsrfParameterName { get; }
		string LoaderSessionCookieName { get; }
		string SessionIdCookieName { get; }
		void Initialize(string currentSessionCookieName);
		bool IsInLegacyConfiguration();
	}
}
