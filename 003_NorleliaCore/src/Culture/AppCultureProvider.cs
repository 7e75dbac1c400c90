/*
 * Answers culture questions for the application. The default culture and its id come from
 * GeneralResourceStorage. The all and active lists are built on each call by a new SysCulture over
 * the stored connection, passing true and false respectively. A name lookup scans the full list.
 */
namespace Norlelia.Core.Culture {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Common.Culture;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;

	internal class AppCultureProvider : IAppCultureProvider
	{
		private readonly UserConnection _userConnection;

		public AppCultureProvider(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		public CultureInfo GetDefaultCulture() {
			return GeneralResourceStorage.DefCulture;
		}

		public Guid GetDefaultCultureId() {
			return GeneralResourceStorage.DefCultureId;
		}

		public IEnumerable<AppCultureInfo> GetAllCultures() {
			var sysCulture = new SysCulture(_userConnection);
			return sysCulture.GetAppCulturesInfo(true);
		}

		public IEnumerable<AppCultureInfo> GetActiveCultures() {
			var sysCulture = new SysCulture(_userConnection);
			return sysCulture.GetAppCulturesInfo(false);
		}

		/// <summary>
		/// The == comparison is ordinal and case-sensitive, so "en-us" does not match "en-US". No
		/// match returns Guid.Empty.
		/// </summary>
		public Guid GetCultureIdByName(string cultureName) {
			foreach (AppCultureInfo cultureInfo in GetAllCultures()) {
				if (cultureInfo.CultureInfo.Name == cultureName) {
					return cultureInfo.Id;
				}
			}
			return Guid.Empty;
		}
	}
}
