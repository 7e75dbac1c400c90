/*
 * Holds two secure-text string settings, an initialization vector and a current key, read and
 * written through the base property indexer; each falls back to its declared default when the
 * attribute is absent.
 */
using System.Configuration;

namespace Norlelia.Tools.MSWordReportDesigner.Authorization
{
	public class AppSecureTextConfigurationSection : ConfigurationSection
	{
		#region Properties: Public

		[ConfigurationProperty("initializationVector", DefaultValue = "<initialization-vector>")]
		public string InitializationVector
		{
			get
			{
				return (string)base["initializationVector"];
			}
			set
			{
				base["initializationVector"] = value;
			}
		}

		[ConfigurationProperty("currentKey", DefaultValue = "<current-key>")]
		public string CurrentKey
		{
			get
			{
				return (string)base["currentKey"];
			}
			set
			{
				base["currentKey"] = value;
			}
		}

		#endregion
	}
}
