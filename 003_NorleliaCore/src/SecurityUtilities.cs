/*
 * Holds account helpers: an instance method that strips the workspace's default packages
 * working-copy path from text, and static routines that create an SSP user and change the current
 * user's password with direct queries on SysAdminUnit. Creating a user inserts the SysAdminUnit
 * row, then adds role links, then grants a licence, and each later step uses the Id generated
 * first.
 */
using System;
using System.Security;
using Norlelia.Common;
using Norlelia.Core.DB;

namespace Norlelia.Core
{
    #region Class: SecurityUtilities

	/// <summary>
	/// Класс, предоставляющий функционал, связанный с учётными записями.
	/// </summary>
	public class SecurityUtilities : ISecurityUtilities
	{

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса.
		/// </summary>
		/// <param name="appConnection">Подключение к приложению.</param>
		public SecurityUtilities(AppConnection appConnection)
		{
			// A null connection is rejected here because RemoveLocalPath dereferences it.
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			_appConnection = appConnection;
		}

		#endregion

		#region Fields: Private

		private readonly AppConnection _appConnection;

		#endregion

		#region Methods: Private

		private static void AddSSPAdminUnitToAdminStructure(Guid adminUnitId, UserConnection userConnection) {
			// One statement inserts two kinds of role rows: the user as its own role, from the
			// single SysOneRecord row, and one row for each top-level SSP organisation unit with
			// no ParentRoleId. For example, two such organisations give three rows.
			new InsertSelect(userConnection).Into("SysAdminUnitInRole").Set(new[] {"SysAdminUnitId", "SysAdminUnitRoleId"})
				.FromSelect(new Select(userConnection)
					.Column(Column.Parameter(adminUnitId)).As("SysAdminUnitId")
					.Column(Column.Parameter(adminUnitId)).As("SysAdminUnitRoleId")
					.From("SysOneRecord")
					.UnionAll(
						new Select(userConnection).Column(Column.Parameter(adminUnitId)).As("SysAdminUnitId")
							.Column("SysAdminUnit", "Id").As("SysAdminUnitRoleId")
							.From("SysAdminUnit").Where("ParentRoleId").IsNull()
							.And("ConnectionType").IsEqual(Column.Parameter(UserType.SSP))
							.And("SysAdminUnitTypeValue").IsEqual(Column.Parameter(SysAdminUnitType.Organisation))))
				.Execute();
		}

		private static void AddSSPAdminUnitLicence(Guid adminUnitId, UserConnection userConnection) {
			object sspUserLicencePackageId;
			// The licence is skipped when the setting is missing or holds a null or empty Guid.
			if(!userConnection.TryGetSettingsValue("SSPUserLicPackage", out sspUserLicencePackageId)
				|| GuidUtilities.IsNullOrEmpty((Guid?)sspUserLicencePackageId)) {
				return;
			}
			new Insert(userConnection).Into("SysLicUser").Set("SysLicPackageId", Column.Parameter(sspUserLicencePackageId))
					.Set("SysUserId", Column.Parameter(adminUnitId))
					.Set("Active", Column.Parameter(true))
					.Execute();
		}

		#endregion

		#region Methods: Public
		
		/// <summary>
		/// Создание записи SSP пользователя.
		/// </summary>
		/// <param name="userName">Логин пользователя</param>
		/// <param name="passwordHash">Хэш пароля</param>
		/// <param name="contactId">Идентификатор контакта, чьи данные будут связаны с записью SSP-пользователя для учетной записи.</param>
		/// <param name="userConnection">Пользовательское подключение.</param>
		/// <returns>Идентификатор созданной записи.</returns>
		[Obsolete("7.9.1 | Method is not in use and will be removed in upcoming builds")]
		public static Guid CreateSSPAdminUnit(string userName, string passwordHash, Guid contactId,
			UserConnection userConnection) {
			// The Id is generated here rather than by the database, so the role and licence
			// inserts can reference it.
			Guid adminUnitId = Guid.NewGuid();
			var insert = new Insert(userConnection).Into("SysAdminUnit")
				.Set("Id", Column.Parameter(adminUnitId))
				.Set("Name", Column.Parameter(userName))
				.Set("ContactId", Column.Parameter(contactId))
				.Set("UserPassword", Column.Parameter(passwordHash))
				.Set("ConnectionType", Column.Parameter(UserType.SSP))
				.Set("SysAdminUnitTypeValue", Column.Parameter(SysAdminUnitType.User))
				.Set("Active", Column.Parameter(true));
			object cultureUid;
			// The culture is set only when the setting exists. Its value is parsed from its string
			// form into a Guid, which throws if that string is not a Guid.
			if (userConnection.TryGetSettingsValue("PrimaryCulture", out cultureUid)) {
				insert.Set("SysCultureId", Column.Parameter(new Guid(cultureUid.ToString())));
			}
			insert.Execute();
			AddSSPAdminUnitToAdminStructure(adminUnitId, userConnection);
			AddSSPAdminUnitLicence(adminUnitId, userConnection);
			return adminUnitId;
		}

		/// <summary>
		/// Смена пароля SSP пользователя на новый.
		/// </summary>
		/// <param name="oldPasswordHash">Старый хэш пароля</param>
		/// <param name="newPasswordHash">Новый хэш пароля</param>
		/// <param name="userConnection">Пользовательское подключение</param>
		[Obsolete("7.9.1 | Method is not in use and will be removed in upcoming builds")]
		public static void ChangeSSPPassword(string oldPasswordHash,
			string newPasswordHash, UserConnection userConnection) {
			if (oldPasswordHash == null) {
				throw new ArgumentNullOrEmptyException("oldPasswordHash");
			}
			if (newPasswordHash == null) {
				throw new ArgumentNullOrEmptyException("newPasswordHash");
			}
			if (userConnection == null) {
				throw new ArgumentNullOrEmptyException("userConnection");
			}
			// The stored hash and the supplied hash are compared by plain string equality. On a
			// mismatch a localized SecurityException is thrown and nothing is updated.
			if (userConnection.CurrentUser.UserPassword != oldPasswordHash) {
				throw new SecurityException(
						new LocalizableString("Norlelia.Core",
						"UserConnection.Exception.Failed.InvalidPassword"));
			}
			// Only the current user's row is changed.
			new Update(userConnection, "SysAdminUnit")
				.Set("UserPassword", Column.Parameter(newPasswordHash))
				.Where("Id").IsEqual(Column.Parameter(userConnection.CurrentUser.Id)).Execute();
		}

		/// <summary>
		/// Удаляет из строки локальный путь к пакетам
		/// </summary>
		/// <param name="stringWithLocalPath">Строка с локальным путем</param>
		/// <returns>Строка без локального пути к пакетам.</returns>
		public string RemoveLocalPath(string stringWithLocalPath) {
			ValidateUtilities.CheckArgumentNull(stringWithLocalPath, nameof(stringWithLocalPath));
			// In file design mode the path is kept, so the string comes back as it was.
			if(_appConnection.GetIsFileDesignModeEnabled()) {
				return stringWithLocalPath;
			}
			string localPath = _appConnection.GetPackagesDefaultWorkingCopyPath(_appConnection.Workspace.Name);
			// Every occurrence of the path is removed, not only a leading one. For example,
			// "C:\Pkg\A.cs" with the path "C:\Pkg" gives "\A.cs".
			return stringWithLocalPath.Replace(localPath, string.Empty);
		}

		#endregion

	}

	#endregion

}
