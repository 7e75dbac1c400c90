using System;
using System.Text.RegularExpressions;

namespace Norlelia.Common {

	/// <summary>
	/// Information about specific AppDomain.
	/// </summary>
	public class AspNetAppDomainInfo {

		#region PrivateConstants: Pattern

		/// <summary>
		/// Matches domain names such as "/LM/W3SVC/1/ROOT/App-1-2". The two trailing numeric groups
		/// are not captured.
		/// </summary>
		private const string AspNetDomainNamePattern = @"\/LM\/W3SVC\/(?<SiteId>\d+)\/ROOT\/(?<AppName>[\w\W]+)-\d+-\d+";

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="AspNetAppDomainInfo"/> class.
		/// </summary>
		/// <param name="appDomainFriendlyName">The name of application domain.</param>
		public AspNetAppDomainInfo(string appDomainFriendlyName) {
			// When the name does not match, SiteId stays 0 and ApplicationName stays null.
			Match m = Regex.Match(appDomainFriendlyName, AspNetDomainNamePattern);
			if (m.Success) {
				SiteId = Convert.ToInt32(m.Groups["SiteId"].Value);
				// Leading slashes or backslashes are removed from the captured application name.
				ApplicationName = m.Groups["AppName"].Value.TrimStart(new char[] { '/', '\\' });
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Site identifier.
		/// </summary>
		public int SiteId { get; private set; }

		/// <summary>
		/// Application name.
		/// </summary>
		public string ApplicationName { get; private set; }

		#endregion

	}

}
