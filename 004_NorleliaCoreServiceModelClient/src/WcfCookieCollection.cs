namespace Norlelia.Core.ServiceModelClient
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Holds cookies by name for sending as one Cookie header and merges Set-Cookie replies into
	/// them.
	/// </summary>
	public class WcfCookieCollection
	{
		/// <summary>
		/// Adding a name that is already present replaces its cookie, so the latest value wins.
		/// </summary>
		private readonly Dictionary<string, WcfCookie> _cookies = new Dictionary<string, WcfCookie>();

		public WcfCookieCollection() {
		}

		public WcfCookie this[string cookieName] {
			get {
				// Throws KeyNotFoundException for a name that is absent; ContainsCookie checks
				// first.
				return _cookies[cookieName];
			}
		}

		public static implicit operator string(WcfCookieCollection collection)
		{
			return collection.ToString();
		}

		public override string ToString()
		{
			// Each cookie prints as "name=value; path", so cookies a=1 and b=2 with no path give
			// "a=1; ; b=2; ".
			return string.Join("; ", _cookies.Values);
		}

		public void Add(string name, string value, string path = null)
		{
			var cookie = new WcfCookie(name, value, path);
			_cookies[name] = cookie;
		}

		public void Add(string newCookie)
		{
			if (string.IsNullOrEmpty(newCookie)) {
				return;
			}
			string[] setCookies = newCookie.Split(';');
			if (setCookies == null || setCookies.Length == 0) {
				return;
			}
			// The value must hold no '=' of its own: "sid=a=b" splits into three parts and the
			// whole header is ignored.
			string[] cookieValue = setCookies[0].Split('=');
			if (cookieValue == null || cookieValue.Length != 2) {
				return;
			}
			var cookie = new WcfCookie(cookieValue[0], cookieValue[1], null);
			// Path keeps the whole tail from "path=" on, e.g. "sid=x; path=/; HttpOnly" gives
			// "path=/; HttpOnly".
			int cookiePathIndex = newCookie.IndexOf("path=");
			if (cookiePathIndex > 0) {
				cookie.Path = newCookie.Substring(cookiePathIndex);
			}
			_cookies[cookie.Name] = cookie;
		}

		public bool ContainsCookie(string cookieName)
		{
			return _cookies.ContainsKey(cookieName);
		}

		public class WcfCookie
		{

			public WcfCookie(string name, string value, string path = null) {
				Name = name;
				Value = value;
				Path = path;
			}

			public string Name {
				get;
				set;
			}

			public string Value {
				get;
				set;
			}

			public string Path {
				get;
				set;
			}

			public override string ToString() {
				return string.Format("{0}={1}; {2}", Name, Value, Path);
			}
			
			public override bool Equals(object obj)
			{
				if (null == obj) {
					return false;
				}

				var cookie = obj as WcfCookie;

				if (null == cookie) {
					return false;
				}

				return Name == cookie.Name && Value == cookie.Value && cookie.Path == Path;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}
	}
}
