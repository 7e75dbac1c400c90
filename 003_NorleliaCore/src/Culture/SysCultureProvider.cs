/*
 * Reads the system's cultures through the user connection as a map from culture id to culture
 * name. It returns them as CultureInfo keys, or resolves a single id from a name. The default
 * culture comes from GeneralResourceStorage, not from that map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Norlelia.Common;
using Norlelia.Common.Culture;
using Norlelia.Core.Configuration;

namespace Norlelia.Core.Culture {

	/// <summary>
	/// Provides available cultures and default cultures in the system.
	/// </summary>
	internal class SysCultureProvider : ISysCultureProvider {

		private readonly UserConnection _userConnection;

		public SysCultureProvider(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, nameof(userConnection));
			_userConnection = userConnection;
		}

		public CultureInfo GetDefaultCulture() {
			return GeneralResourceStorage.DefCulture;
		}

		public Dictionary<CultureInfo, Guid> GetAvailableCultures() {
			// The culture list is fetched on every call. An unknown culture name makes
			// GetCultureInfo throw, and two ids sharing one name make Add throw ArgumentException.
			Dictionary<Guid, string> cultures = SysCulture.GetSysCultures(_userConnection);
			var availableCultures = new Dictionary<CultureInfo, Guid>();
			foreach (KeyValuePair<Guid, string> culture in cultures) {
				CultureInfo cultureInfo = CultureInfo.GetCultureInfo(culture.Value);
				Guid sysCultureId = culture.Key;
				availableCultures.Add(cultureInfo, sysCultureId);
			}
			return availableCultures;
		}

		public Guid GetCultureIdByName(string cultureName) {
			Dictionary<Guid, string> cultures = SysCulture.GetSysCultures(_userConnection);
			foreach (KeyValuePair<Guid, string> culture in cultures) {
				// The match is an exact, case-sensitive string comparison. With no match the
				// method returns Guid.Empty.
				if (culture.Value == cultureName) {
					return culture.Key;
				}
			}
			return Guid.Empty;
		}
	}
}
