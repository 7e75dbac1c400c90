/*
 * Reads and writes user settings profiles that are kept as UTF-8 bytes in the SysProfileData
 * table, keyed by profile key, culture and contact. Fetch reads one row for the current user,
 * ranking rows by culture, and returns "{}" when that row has no data. The static SaveUserProfile
 * finds the newest matching row and then creates, updates or deletes a row, depending on whether
 * the profile carries data. Rows with a null ContactId are shared defaults, written when the
 * profile's IsDef is set.
 */
namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using System.IO;
	using System.Text;
	using Core;
	using Core.Configuration;
	using Core.DB;
	using Common;

	/// <summary>
	/// Handler for processing the resource <see cref="UserProfile"/>.
	/// </summary>
	public class UserProfileResourceHandler : UserLevelResource
	{

		#region Constructor: Public

			/// <summary>
			/// Initializes new instance of the <see cref="UserProfileResourceHandler"/> class.
			/// </summary>
			/// <param name="userConnection">The user connection.</param>
			/// <param name="resourceName">Name of the resource.</param>
			public UserProfileResourceHandler(UserConnection userConnection, string resourceName)
				: base(userConnection) {
				_resourceName = resourceName;
			}
		#endregion

		#region Fields: Private

		private readonly string _resourceName;

		#endregion

		#region Properties: Public

		/// <summary>
		/// <see cref="Norlelia.Core.BaseResourceFetcher.IsCacheable"/>
		/// </summary>
		public override bool IsCacheable {
			// The profile data is reported as not cacheable.
			get { return false; }
		}

		/// <summary>
		/// Culture for profile.
		/// </summary>
		public string ProfileCulture {
			// Fetch sets this to the SysCultureId of the row that supplied data, as a Guid string;
			// it is left unchanged when Fetch falls back to "{}".
			get;
			set;
		}

		#endregion

		#region Methods: Private

			/// <summary>
			/// Only the data and the modification stamps change; the row keeps its key, contact and
			/// culture.
			/// </summary>
			private static void UpdateUserProfile(UserConnection userConnection, UserProfile profile, Guid profileId) {
				var sysUserInfo = userConnection.CurrentUser;
				Guid contactId = sysUserInfo.ContactId;
				DateTime currentDateTime = userConnection.CurrentUser.GetCurrentDateTime();
				var update = new Update(userConnection, "SysProfileData")
					.Set("ModifiedOn", Column.Parameter(currentDateTime))
					.Set("ModifiedById", Column.Parameter(contactId))
					.Set("ObjectData", Column.Parameter(Encoding.UTF8.GetBytes(profile.Data)))
					.Where("Id").IsEqual(Column.Parameter(profileId))
					as Update;
				update.Execute();
			}

			/// <summary>
			/// A shared default is stored with a null ContactId, passed as a typed Guid parameter;
			/// the row takes the current user's culture, which FindUserProfileId also filters on.
			/// </summary>
			private static void CreateUserProfile(UserConnection userConnection, UserProfile profile) {
				SysUserInfo sysUserInfo = userConnection.CurrentUser;
				Guid contactId = sysUserInfo.ContactId;
				Guid sysCultureId = ((SysAdminUnit)sysUserInfo).SysCultureId;
				DateTime currentDateTime = userConnection.CurrentUser.GetCurrentDateTime();
				var insert = new Insert(userConnection)
					.Into("SysProfileData")
					.Set("Id", Column.Parameter(Guid.NewGuid()))
					.Set("CreatedOn", Column.Parameter(currentDateTime))
					.Set("ModifiedOn", Column.Parameter(currentDateTime))
					.Set("CreatedById", Column.Parameter(contactId))
					.Set("ModifiedById", Column.Parameter(contactId))
					.Set("ContactId", Column.Parameter(profile.IsDef ? null : contactId, "Guid"))
					.Set("Key", Column.Parameter(profile.Key))
					.Set("ObjectData", Column.Parameter(Encoding.UTF8.GetBytes(profile.Data)))
					.Set("SysCultureId", Column.Parameter(sysCultureId));
				insert.Execute();
			}

			private static void DeleteUserProfile(UserConnection userConnection, Guid profileId) {
				var delete = new Delete(userConnection)
					.From("SysProfileData")
					.Where("Id")
					.IsEqual(Column.Parameter(profileId));
				delete.Execute();
			}

			/// <summary>
			/// Selects the newest row with the profile key and the user's culture, limited to rows
			/// with no contact for a shared default and to the user's contact otherwise;
			/// SaveUserProfile treats an empty Guid as no matching row.
			/// </summary>
			private static Guid FindUserProfileId(UserConnection userConnection, UserProfile profile) {
				SysUserInfo sysUserInfo = userConnection.CurrentUser;
				Guid sysCultureId = ((SysAdminUnit)sysUserInfo).SysCultureId;
				var baseSelect = new Select(userConnection)
					.Top(1)
					.Column("Id")
					.From("SysProfileData")
					.Where("Key").IsEqual(Column.Parameter(profile.Key))
					.And("SysCultureId").IsEqual(Column.Parameter(sysCultureId)) as Select;
				Select whereConditionSelect = profile.IsDef
					? baseSelect.And("ContactId").IsNull() as Select
					: baseSelect.And("ContactId").IsEqual(Column.Parameter(((SysAdminUnit)sysUserInfo).ContactId)) as Select;
				whereConditionSelect.OrderByDesc("ModifiedOn");
				return whereConditionSelect.ExecuteScalar<Guid>();
			}

		#endregion

		#region Methods: Public

			/// <summary>
			/// Saves user profile.
			/// </summary>
			/// <param name="userConnection">The <see cref="T:Norlelia.Core.UserConnection" /> instance.</param>
			/// <param name="profile">User profile.</param>
			public static void SaveUserProfile(UserConnection userConnection, UserProfile profile) {
				// Empty data means removal: with no existing row nothing is written, and with a
				// row that row is deleted; non-empty data updates the found row or inserts a new
				// one.
				Guid profileId = FindUserProfileId(userConnection, profile);
				bool hasData = !string.IsNullOrEmpty(profile.Data);
				if (GuidUtilities.IsEmpty(profileId)) {
					if (hasData) {
						CreateUserProfile(userConnection, profile);
					}
				} else {
					if (hasData) {
						UpdateUserProfile(userConnection, profile, profileId);
					} else {
						DeleteUserProfile(userConnection, profileId);
					}
				}
			}

			/// <summary>
			/// Returns resource data.
			/// </summary>
			/// <returns>Resource data.</returns>
			public override byte[] Fetch() {
				SysUserInfo currentUser = UserConnection.CurrentUser;
				Guid currentUserCultureId = ((SysAdminUnit)currentUser).SysCultureId;
				Guid defaultCultureId = GeneralResourceStorage.DefCultureId;
				var parameterContactId = new QueryParameter("contactId", ((SysAdminUnit)currentUser).ContactId);
				QueryCase whereSysCultureIdExpression = new QueryCase();
				var findedProfileSysCultureIdCondition = new QueryCondition(QueryConditionType.Equal) {
					LeftExpression = Column.SourceColumn("SysProfileData", "SysCultureId")
				};
				// CulturePosition ranks rows: 2 for the user's own culture (added only when it
				// differs from the default), 1 for the default culture, 0 for a null culture and
				// -1 otherwise; a user in a non-default culture with rows in both cultures gets
				// the rank-2 row first.
				if (!currentUserCultureId.Equals(defaultCultureId)) {
					var findedProfileSysCultureIdLocalized = new QueryCondition(findedProfileSysCultureIdCondition);
					findedProfileSysCultureIdLocalized.RightExpressions.Add(Column.Const(currentUserCultureId));
					whereSysCultureIdExpression.AddWhenItem(findedProfileSysCultureIdLocalized, Column.Const(2));
				}
				var findedProfileSysCultureIdNeutral1 = new QueryCondition(findedProfileSysCultureIdCondition);
				findedProfileSysCultureIdNeutral1.RightExpressions.Add(Column.Const(defaultCultureId));
				whereSysCultureIdExpression.AddWhenItem(findedProfileSysCultureIdNeutral1, Column.Const(1));
				var findedProfileSysCultureIdNeutral2 = new QueryCondition(QueryConditionType.IsNull) {
					LeftExpression = Column.SourceColumn("SysProfileData", "SysCultureId")
				};
				whereSysCultureIdExpression.AddWhenItem(findedProfileSysCultureIdNeutral2, Column.Const(0));
				whereSysCultureIdExpression.ElseExpression = Column.Const(-1);
				// The profile key is the resource name without directory or extension, so
				// "Grid.json" reads key "Grid".
				var profileKeyParameter = new QueryParameter("key", Path.GetFileNameWithoutExtension(_resourceName));
				Select selectProfileDataQuery = new Select(UserConnection)
					.Top(1)
					.Column("ObjectData")
					.Column(whereSysCultureIdExpression).As("CulturePosition")
					.Column("SysCultureId")
					.From("SysProfileData")
					.Where("Key").IsEqual(profileKeyParameter)
					.And()
					.OpenBlock("ContactId").IsEqual(parameterContactId)
					.Or("ContactId").IsNull()
					.CloseBlock()
					.And()
					.OpenBlock("SysCultureId")
					.IsEqual(new QueryParameter("currentUserCultureId", currentUserCultureId))
					.Or("SysCultureId").IsNull() as Select;
				// The default culture is admitted by the filter only when it differs from the
				// user's culture, matching the ranking above.
				if (currentUserCultureId != defaultCultureId) {
					selectProfileDataQuery = selectProfileDataQuery
						.Or("SysCultureId")
						.IsEqual(new QueryParameter("defaultCultureId", defaultCultureId)) as Select;
				}
				// Descending CulturePosition puts the best culture match first and Top(1) keeps
				// only that row; ContactId orders rows that share a rank.
				selectProfileDataQuery = (selectProfileDataQuery.CloseBlock()
					.OrderBy(OrderDirectionStrict.Descending, "CulturePosition")
					.OrderBy(OrderDirectionStrict.Ascending, "ContactId")) as Select;
				byte[] profileData = null;
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (System.Data.IDataReader dataReader =
						selectProfileDataQuery.ExecuteReader(dbExecutor)) {
						// Only the top row is read; if its data is null or empty, the result is
						// "{}" even when a lower-ranked row has data.
						if (dataReader.Read()) {
							var byteValue = dataReader.GetValue(0) as byte[];
							if ((byteValue != null) && (byteValue.Length > 0)) {
								profileData = byteValue;
								Guid culture = dataReader.GetColumnValue<Guid>("SysCultureId");
								ProfileCulture = culture.ToString();
							}
						}
					}
				}
				if (profileData == null) {
					return Encoding.UTF8.GetBytes("{}");
				}
				return profileData;
			}

			/// <summary>
			/// Returns resource unique identity.
			/// </summary>
			/// <returns>Resource unique identity.</returns>
			public override string GetResourceUniqueIdentity() {
				// The identity includes the contact, so the same resource name yields a separate
				// identity for each user.
				var currentUserInfo = (SysAdminUnit)UserConnection.CurrentUser;
				return "profile-" + _resourceName + "-" + currentUserInfo.ContactId;
			}
			#endregion
		}
	}
