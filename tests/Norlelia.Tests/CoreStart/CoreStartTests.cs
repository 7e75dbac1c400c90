/*
 * Runs against the started application from TestApp. It checks that the system user connection is
 * Supervisor and reaches the database, and that system settings can be written and read. It also
 * checks that logins are refused for an unlicensed user and an unknown user, that AuthData
 * survives a round trip through its string form, and that setting rules bound an integer. All
 * tests share one AppConnection, so each undoes its own database changes in finally.
 */
namespace Norlelia.Tests.CoreStart
{
	using System;
	using System.Globalization;
	using System.Security;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Xunit;

	/// <summary>
	/// The application start against the database that WebApp/db creates: AppConnection initialised from the
	/// "norlelia" section group of WebApp/Web.config, its system user connection, system settings and login.
	/// </summary>
	public class CoreStartTests
	{

		private static AppConnection App => TestApp.AppConnection;

		private static AuthData CreateAuthData(string userName) {
			return new AuthData { UserName = userName, UserPassword = userName, UserType = UserType.General };
		}

		[Fact]
		public void StartInitialisesAppConnectionAndSystemUserConnectionOpensDatabase() {
			UserConnection systemUserConnection = App.SystemUserConnection;

			Assert.IsType<SystemUserConnection>(systemUserConnection);
			Assert.Equal("Supervisor", systemUserConnection.CurrentUser.Name);
			var select = new Select(systemUserConnection)
				.Column("Id")
				.From("SysAdminUnit")
				.Where("Name").IsEqual(Column.Parameter("Supervisor")) as Select;
			// The current user's id must match the SysAdminUnit row named Supervisor, showing the
			// connection reads the same database.
			Assert.Equal(systemUserConnection.CurrentUser.Id, select.ExecuteScalar<Guid>());
		}

		[Fact]
		public void UserConnectionWritesAndReadsSysSettingsValue() {
			UserConnection userConnection = App.SystemUserConnection;
			// The previous value is read first so finally can restore it, as the setting is shared
			// by every test on this database.
			string oldValue = (string)SysSettings.GetValue(userConnection, "Maintainer");
			try {
				SysSettings.SetDefValue(userConnection, "Maintainer", "Core start test");

				Assert.Equal("Core start test", SysSettings.GetValue(userConnection, "Maintainer"));
			} finally {
				SysSettings.SetDefValue(userConnection, "Maintainer", oldValue);
			}
		}

		[Fact]
		public void SysSettingWithoutValueGetsItsFirstValue() {
			UserConnection userConnection = App.SystemUserConnection;
			string code = "UsrCoreStart" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid settingsId = Guid.NewGuid();
			// The new setting has a random code and no value row, so the value read back can only
			// come from SetDefValue.
			new Insert(userConnection).Into("SysSettings").Set("Id", Column.Parameter(settingsId))
				.Set("Name", Column.Parameter(code)).Set("Code", Column.Parameter(code))
				.Set("ValueTypeName", Column.Parameter("Text")).Execute();
			try {
				SysSettings.SetDefValue(userConnection, code, "first value");

				Assert.Equal("first value", SysSettings.GetValue(userConnection, code));
			} finally {
				// Value rows are removed before the setting they refer to through SysSettingsId.
				new Delete(userConnection).From("SysSettingsValue").Where("SysSettingsId")
					.IsEqual(Column.Parameter(settingsId)).Execute();
				new Delete(userConnection).From("SysSettings").Where("Id").IsEqual(Column.Parameter(settingsId)).Execute();
			}
		}

		[Fact]
		public void LoginOfUserWithoutLicenceIsRefusedWithLicenceMessage() {
			// CreateAuthData uses the user name as the password. Supervisor exists, and the
			// refusal carries the inactive licence message.
			var exception = Assert.Throws<LicException>(() => UserConnectionFactory.CreateUserConnection(App,
				CreateAuthData("Supervisor"), Guid.NewGuid().ToString(), "127.0.0.1", "xunit"));

			// Assigning to string converts the LocalizableString to its text for comparison with
			// the message.
			string expected = new LocalizableString("Norlelia.Core", "UserConnection.Exception.Failed.InactiveLicense");
			Assert.Equal(expected, exception.Message);
		}

		[Fact]
		public void LoginOfUnknownUserIsRefused() {
			Assert.Throws<SecurityException>(() => UserConnectionFactory.CreateUserConnection(App,
				CreateAuthData("NoSuchUser" + Guid.NewGuid().ToString("N")), Guid.NewGuid().ToString(), "127.0.0.1",
				"xunit"));
		}

		[Fact]
		public void AuthDataWithoutTimeZoneOffsetIsReadBackFromItsString() {
			var authData = new AuthData {
				UserName = "Supervisor", WorkspaceName = "Default", UserCulture = new CultureInfo("en-US")
			};

			AuthData readBack = AuthData.FromString(authData.ToString());

			Assert.NotNull(readBack);
			Assert.Equal("Supervisor", readBack.UserName);
			Assert.Equal("Default", readBack.WorkspaceName);
			Assert.Equal("en-US", readBack.UserCulture.Name);
			// No offset was set, so the round trip gives null, not zero.
			Assert.Null(readBack.TimeZoneOffset);
		}

		[Fact]
		public void SysSettingRuleBoundsIntegerValue() {
			var minRule = new SysSettingRule("MaxPasswordAge", "30", SysSettingRuleType.Int, SysSettingRuleOperation.Min);
			var maxRule = new SysSettingRule("MaxPasswordAge", "90", SysSettingRuleType.Int, SysSettingRuleOperation.Max);

			// Traced: 10 is below the Min rule's 30, so 30 is returned; 120 is above the Max
			// rule's 90, so 90 is returned. CheckSysSettingRules throws instead of adjusting.
			Assert.Equal(30, SysSettingRuleUtilities.GetValidSettingValue(new[] { minRule, maxRule }, "MaxPasswordAge", 10));
			Assert.Equal(90, SysSettingRuleUtilities.GetValidSettingValue(new[] { minRule, maxRule }, "MaxPasswordAge", 120));
			Assert.Throws<ArgumentOutOfRangeException>(() => SysSettingRuleUtilities.CheckSysSettingRules(minRule, 10));
		}
	}
}
