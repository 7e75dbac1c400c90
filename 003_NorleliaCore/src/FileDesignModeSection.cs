namespace Norlelia.Core
{
	#region Using directives

	using System.Configuration;

	#endregion

	#region Class: FileDesignModeSection

	/// <summary>
	/// Represents configuration class for file design mode schema source storage.<br />
	/// Appropriate configuration config section has the next format:<br />
	/// <code>
	/// &lt;fileDesignMode enabled="true"/&gt;<br />
	/// </code>
	/// </summary>
	/// <remarks>For more information see <see
	/// href="http://msdn.microsoft.com/en-us/library/system.configuration.configurationsection.aspx">
	/// ConfigurationSection Class</see>.</remarks>
	public class FileDesignModeSection : ConfigurationSection
	{
		#region Properties: Public

		/// <summary>
		/// With the attribute missing or the section absent, design mode stays off.
		/// </summary>
		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled {
			get {
				return (bool)this["enabled"];
			}
			set {
				this["enabled"] = value;
			}
		}

		#endregion
	}

	#endregion
}
