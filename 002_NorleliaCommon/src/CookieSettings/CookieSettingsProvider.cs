/*
 * Decides once per instance whether the legacy or the modern cookie naming scheme applies, then
 * serves the matching session, loader and CSRF names. Initialize must be called once, with one of
 * four known session or loader cookie names. Until then every other member throws
 * InvalidOperationException. For example, Initialize("CRT_LOADER") selects the modern scheme,
 * after which SessionIdCookieName returns CRT_SESSIONID and CsrfParameterName returns CRT_CSRF.
 */
using System;

namespace Norlelia.Common.CookieSettings
{
	internal class CookieSettingsProvider : ICookieSettingsProvider
	{
		/// <summary>
		/// Set last in Initialize, only after the name passes validation, so a failed Initialize
		/// leaves the provider uninitialized and Initialize can be called again.
		/// </summary>
		private bool _isInitialized;
		private bool _isInLegacyConfiguration;

		public const string LegacySessionCookieName = "BPMSESSIONID";
		public const string ModernSessionCookieName = "CRT_SESSIONID";
		public const string LoaderLegacySessionCookieName = "BPMLOADER";
		public const string LoaderModernSessionCookieName = "CRT_LOADER";

		public const string LegacyCsrfParameterName = "BPMCSRF";
		public const string ModernCsrfParameterName = "CRT_CSRF";

		/// <summary>
		/// The Href and Ref names are exposed only as constants; no member here chooses between
		/// them.
		/// </summary>
		public const string LegacyHrefCookieName = "bpmHref";
		public const string ModernHrefCookieName = "CRT_Href";

		public const string LegacyRefCookieName = "bpmRef";
		public const string ModernRefCookieName = "CRT_Ref";

		public string CsrfParameterName
		{
			get
			{
				if (!_isInitialized)
				{
					throw new InvalidOperationException("CookieSettingsProvider must be initialized before calling " + nameof(CsrfParameterName) + ".");
				}
				return IsInLegacyConfiguration() ? LegacyCsrfParameterName : ModernCsrfParameterName;
			}
		}

		public string LoaderSessionCookieName
		{
			get
			{
				if (!_isInitialized)
				{
					throw new InvalidOperationException("CookieSettingsProvider must be initialized before calling " + nameof(LoaderSessionCookieName) + ".");
				}
				return IsInLegacyConfiguration() ? LoaderLegacySessionCookieName : LoaderModernSessionCookieName;
			}
		}

		public string SessionIdCookieName
		{
			get
			{
				if (!_isInitialized)
				{
					throw new InvalidOperationException("CookieSettingsProvider must be initialized before calling " + nameof(SessionIdCookieName) + ".");
				}
				return IsInLegacyConfiguration() ? LegacySessionCookieName : ModernSessionCookieName;
			}
		}

		public void Initialize(string currentSessionCookieName)
		{
			if (_isInitialized)
			{
				throw new InvalidOperationException("CookieSettingsProvider has already been initialized.");
			}
			if (string.IsNullOrEmpty(currentSessionCookieName))
			{
				throw new ArgumentException("Session cookie name cannot be null or empty.", nameof(currentSessionCookieName));
			}

			// Each loader cookie name maps to the same scheme as its session counterpart, so
			// either kind of cookie can fix the configuration.
			switch (currentSessionCookieName)
			{
				case LegacySessionCookieName:
					_isInLegacyConfiguration = true;
					break;
				case ModernSessionCookieName:
					_isInLegacyConfiguration = false;
					break;
				case LoaderLegacySessionCookieName:
					_isInLegacyConfiguration = true;
					break;
				case LoaderModernSessionCookieName:
					_isInLegacyConfiguration = false;
					break;
				default:
					// Names must match exactly and are case-sensitive; anything else, such as a
					// lowercase bpmsessionid, is rejected with the list of accepted names.
					throw new ArgumentException(string.Concat("Unrecognized session cookie name: ", currentSessionCookieName, ". Expected any of these:[", LegacySessionCookieName, ", ", ModernSessionCookieName , ", ", LoaderLegacySessionCookieName, ", ", LoaderModernSessionCookieName,"]"),
						nameof(currentSessionCookieName));
			}
			_isInitialized = true;
		}

		public bool IsInLegacyConfiguration()
		{
			if (!_isInitialized)
			{
				throw new InvalidOperationException("CookieSettingsProvider must be initialized before calling " + nameof(IsInLegacyConfiguration) + ".");
			}
			return _isInLegacyConfiguration;
		}
	}
}
