using Norlelia.Common;
using System.Globalization;

namespace Norlelia.Tools.MSWordReportDesigner.Common
{
	/// <summary>
	/// –ö–ª–∞—Å—Å –Ω–∞—Å—Ç—Ä–æ–µ–∫ –ø—Ä–∏–ª–æ–∂–µ–Ω–∏—è.
	/// </summary>
	public class UserSettings {

		// –ö–æ–Ω—Ñ–∏–≥—É—Ä–∞—Ü–∏–æ–Ω–Ω—ã–π —Ñ–∞–π–ª.
		private dynamic _config;

		// –†–∞—Å–ø–æ–ª–æ–∂–µ–Ω–∏–µ —Ñ–∞–π–ª–∞ –Ω–∞—Å—Ç—Ä–æ–µ–∫ –ø—Ä–∏–ª–æ–∂–µ–Ω–∏—è —Å–æ–æ—Ç–≤–µ—Ç—Å—Ç–≤—É–µ—Ç —Ä–∞—Å–ø–æ–ª–æ–∂–µ–Ω–∏—é —Å–≤–æ–π—Å—Ç–≤–∞ application –≤ –±—Ä–∞—É–∑–µ—Ä–µ.
		private string _userSettingsFileName = 
			System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
			"\\QualeTorMSWordReportApp.config";

		/// <summary>
		/// The settings file is opened on construction; its location is fixed per Windows user
		/// under the local application data folder.
		/// </summary>
		internal UserSettings() {
			_config = new DynamicXml(_userSettingsFileName);
		}

		/// <summary>
		/// –ò–º—è –ø–æ–ª—å–∑–æ–≤–∞—Ç–µ–ª—è.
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
		/// –ò–º—è —Å–µ—Ä–≤–µ—Ä–∞.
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
		/// –ò–º—è –ø–∞–∫–µ—Ç–∞.
		/// </summary>
		public string SolutionName {
			get {
				return _config.Login["Solution"];
			}
			set {
				_config.Login["Solution"] = value;
			}
		}

		/// <summary>
		/// –õ–æ–∫–∞–ª–∏–∑–∞—Ü–∏—è.
		/// </summary>
		public CultureInfo Culture {
			// A missing or empty culture name falls back to the current culture, so a fresh
			// settings file still yields a usable culture.
			get {
				string name = _config.Login["Culture"];
				if (string.IsNullOrEmpty(name)) {
					return CultureInfo.CurrentCulture;
				}
				return new CultureInfo(name);
			}
			set {
				// Only the culture name is stored; the getter rebuilds the culture from it, and a
				// null value throws here.
				_config.Login["Culture"] = value.Name;
			}
		}

		/// <summary>
		/// –°–æ—Ö—Ä–∞–Ω—è–µ—Ç —Ç–µ–∫—É—â–∏–µ –Ω–∞—Å—Ç—Ä–æ–π–∫–∏ –≤ —Ñ–∞–π–ª.
		/// </summary>
		public void Save() {
			// Property setters only change the loaded settings; nothing reaches the file until
			// this is called.
			_config.Save();
		}

	}

}
