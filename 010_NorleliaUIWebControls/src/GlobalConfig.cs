namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System.Configuration;

	#endregion

	#region Class: GlobalConfig

	/// <summary>
	/// Configuration section of the web controls (section name "webControls" in Web.config).
	/// Without the section the default values are used.
	/// </summary>
	public class GlobalConfig : ConfigurationSection
	{
		#region Constants: Public

		/// <summary>
		/// Name of the configuration section.
		/// </summary>
		public const string SectionName = "webControls";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Returns the settings of the web controls.
		/// </summary>
		public static GlobalConfig Settings {
			get {
				return (ConfigurationManager.GetSection(SectionName) as GlobalConfig) ?? new GlobalConfig();
			}
		}

		/// <summary>
		/// Whether responses may be compressed with GZip for clients that accept it.
		/// </summary>
		[ConfigurationProperty("gzip", DefaultValue = true)]
		public bool GZip {
			get {
				return (bool)this["gzip"];
			}
			set {
				this["gzip"] = value;
			}
		}

		#endregion
	}

	#endregion
}
