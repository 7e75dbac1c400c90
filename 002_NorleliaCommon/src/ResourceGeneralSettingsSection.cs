namespace Norlelia.Common
{
	using System.Configuration;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Класс, реализующий конфигурационную секцию ResourceGeneralSettings
	/// </summary>
	public class ResourceGeneralSettingsSection : ConfigurationSection
	{

		#region Properties: Public

		/// <summary>
		/// Директория ресурсов.
		/// </summary>
		[ConfigurationProperty("resourceDirectory", IsRequired = true)]
		public string ResourceDirectory {
			// The configured resourceDirectory value is never read here; the result is always the
			// Resources folder next to the entry assembly.
			get {
				// The application's base folder: the entry assembly's folder for a program, the site
				// folder under a web host (which has no entry assembly).
				return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources");
			}
			set {
				base["resourceDirectory"] = value;
			}
		}

		/// <summary>
		/// Директория ресурсов интерфейса в приложении (используется для приложений на knockout).
		/// </summary>
		[ConfigurationProperty("uiResourceDirectory", IsRequired = false)]
		public string UIResourceDirectory {
			get { return (string)base["uiResourceDirectory"]; }
			set { base["uiResourceDirectory"] = value; }
		}

		/// <summary>
		/// Первичная культура.
		/// </summary>
		[ConfigurationProperty("primaryCulture", IsRequired = true)]
		public string PrimaryCulture {
			get { return (string)base["primaryCulture"]; }
			set { base["primaryCulture"] = value; }
		}

		/// <summary>
		/// Используется только Грегорианский календарь.
		/// </summary>
		[ConfigurationProperty("useGregorianCalendarOnly", IsRequired = false, DefaultValue = true)]
		public bool UseGregorianCalendarOnly {
			// Defaults to true when the attribute is absent.
			get { return (bool)base["useGregorianCalendarOnly"]; }
			set { base["useGregorianCalendarOnly"] = value; }
		}
		#endregion

	}
}
