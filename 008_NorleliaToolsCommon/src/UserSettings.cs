/*
 * Login settings kept in App.config under the user's application data folder, accessed through a
 * dynamic DynamicXml object. Each property reads or writes a named entry of its Login element, and
 * Save calls the object's own Save.
 */
using System.Globalization;
using System.Windows.Forms;
using Norlelia.Common;

namespace Norlelia.Tools.Common
{
	/// <summary>
	/// Пользовательские настройки.
	/// </summary>
	public class UserSettings
	{
		internal UserSettings()
		{
			// Field initializers run before this body, so the file name is already set when it is
			// used here.
			_config = new DynamicXml(_userSettingsFileName);
		}

		#region Fields: Private

		private dynamic _config;
		private string _userSettingsFileName = Application.UserAppDataPath + @"\App.config";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Имя пользователя.
		/// </summary>
		public string Name {
			get {
				return _config.Login["User"];
			}
			set {
				_config.Login["User"] = value;
			}
		}

		/// <summary>
		/// Наименование сервера.
		/// </summary>
		public string ServerName {
			get {
				return _config.Login["Server"];
			}
			set {
				_config.Login["Server"] = value;
			}
		}

		/// <summary>
		/// Имя рабочей области.
		/// </summary>
		public string WorkspaceName {
			get {
				return _config.Login["Workspace"];
			}
			set {
				_config.Login["Workspace"] = value;
			}
		}
		
		public CultureInfo Culture {
			get {
				string cultureName = _config.Login["Culture"];
				// A missing or empty culture name falls back to the current culture instead of
				// constructing one.
				if (string.IsNullOrEmpty(cultureName)) {
					return CultureInfo.CurrentCulture;
				}
				return new CultureInfo(cultureName);
			}
			set {
				// Only the culture name, such as "ru-RU", is stored; the getter rebuilds the
				// culture from it.
				_config.Login["Culture"] = value.Name;
			}
		}
		
		#endregion

		#region Methods: Public

		public void Save()
		{
			_config.Save();
		}
		#endregion
	}
}
