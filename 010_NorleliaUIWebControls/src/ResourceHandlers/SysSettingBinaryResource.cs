namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using Core;
	using Core.DB;

	/// <summary>
	/// Resource for <see cref="SysSettings"/> with data type BinaryValue, which is stored in
	/// <see cref="SysSettingsValue"/> entity.
	/// </summary>
	public class SysSettingBinaryResource : UserLevelResource
	{

		/// <summary>
		/// Initializes new instance of the <see cref="SysSettingBinaryResource"/> class.
		/// </summary>
		/// <param name="userConnection">The user connection.</param>
		/// <param name="code">Code of <see cref="SysSettings"/>.</param>
		public SysSettingBinaryResource(UserConnection userConnection, string code) : base(userConnection) {
			_code = code;
		}

		#region Fields: Private

		private readonly string _code;

		#endregion

		#region Methods: Public

			/// <summary>
			/// Returns resource data.
			/// </summary>
			/// <returns>Resource data.</returns>
			public override byte[] Fetch() {
				// Only the default value (IsDef) of the setting is read, and the code is matched
				// case-insensitively by upper-casing both sides.
				var select = new Select(UserConnection)
					.Top(1)
					.Column("BinaryValue")
					.From("SysSettingsValue").As("v")
					.LeftOuterJoin("SysSettings").As("s").On("s", "Id").IsEqual("v", "SysSettingsId")
					.Where(Func.Upper("Code")).IsEqual(Column.Parameter(_code.ToUpper()))
					.And("v", "IsDef").IsEqual(Column.Parameter(true)) as Select;
				// Returns null when the setting has no default value row.
				byte[] result = select.ExecuteScalar<byte[]>();
				return result;
			}

		/// <summary>
		/// Returns resource unique identity.
		/// </summary>
		/// <returns>Resource unique identity.</returns>
		public override string GetResourceUniqueIdentity() {
			return "SysSettingResource_" + _code;
		}

		#endregion
	}
}
