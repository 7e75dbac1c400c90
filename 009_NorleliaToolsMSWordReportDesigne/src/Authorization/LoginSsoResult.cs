/*
 * Holds the cookies from one single sign-on in three forms: a cookie list, a CookieContainer and a
 * Cookie header string. If the caller passes no container or a blank header, the constructor
 * builds the missing one from the same cookies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;

namespace Norlelia.Tools.MSWordReportDesigner.Authorization
{
    public sealed class LoginSsoResult
    {
        public LoginSsoResult(IEnumerable<Cookie> cookies, CookieContainer cookieContainer, string cookieHeader)
        {
            if (cookies == null) {
                throw new ArgumentNullException(nameof(cookies));
            }

            // The input is read once into a list, so a lazy sequence is not enumerated again for
            // the container and the header.
            var list = cookies.ToList();
            Cookies = new ReadOnlyCollection<Cookie>(list);
            CookieContainer = cookieContainer ?? CreateContainer(list);
            CookieHeader = string.IsNullOrWhiteSpace(cookieHeader) ? BuildHeader(list) : cookieHeader;
        }

        public IReadOnlyCollection<Cookie> Cookies { get; }

        public CookieContainer CookieContainer { get; }

        public string CookieHeader { get; }

        public bool HasCookies => Cookies.Count > 0;

        private static CookieContainer CreateContainer(IEnumerable<Cookie> cookies)
        {
            var container = new CookieContainer();
            foreach (var cookie in cookies)
            {
                container.Add(cookie);
            }
            return container;
        }

        private static string BuildHeader(IEnumerable<Cookie> cookies)
        {
            // Cookies a=1 and b=2 give "a=1; b=2". Path, domain and other attributes are left out.
            return string.Join("; ", cookies.Select(cookie => cookie.Name + "=" + cookie.Value));
        }
    }
}
