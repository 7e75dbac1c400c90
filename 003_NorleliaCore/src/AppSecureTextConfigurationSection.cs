/*
 * Configuration section with two string attributes, an initialization vector and a current key,
 * each read and written by attribute name through the base section indexer.
 */
namespace Norlelia.Core
{
	#region Imports

	using System.Configuration;

	#endregion

	#region Class: AppSecureTextConfigurationSection

	public class AppSecureTextConfigurationSection : ConfigurationSection
	{
		#region Properties: Public

		/// <summary>
		/// If the attribute is absent, the getter returns the declared default value.
		/// </summary>
		[ConfigurationProperty("initializationVector", DefaultValue = "IVHOLDER")]
		public string InitializationVector
		{
			get {
				return (string) this["initializationVector"];
			}
			set {
				this["initializationVector"] = value;
			}
		}

		/// <exclude/>
		[ConfigurationProperty("currentKey", DefaultValue = "CURRENTKEYPLACEHOLDER000")]
		public string CurrentKey
		{
			get {
				return (string)this["currentKey"];
			}
			set {
				this["currentKey"] = value;
			}
		}

		#endregion
	}

	#endregion
}
