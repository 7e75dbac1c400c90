/*
 * Describes the logical column type. The constructor sets its identifier, caption and bool value
 * type. The type names its client type and check-box editor, and its default value is false. SQL
 * text and database data go to the DBEngine, and loaded values are turned into bool.
 */
namespace Norlelia.Core
{
	using System;
	using System.Text;
	using Norlelia.Core.DB;

	#region Class: BooleanDataValueType

	/// <summary>
	/// Logical values.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	[IsBaseDBType]
	public class BooleanDataValueType : DBDataValueType
	{
		#region Constructors: Public

		public BooleanDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = BooleanDataValueTypeUId;
			Name = "Boolean";
			Caption.SetResourceInfo("Norlelia.Core", "BooleanDataValueType.Caption", true);
			ValueType = typeof(bool);
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.BOOLEAN";
			}
		}

		public override object DefValue {
			get {
				return false;
			}
		}

		#endregion

		#region Methods: Protected

		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("CheckBoxEdit", "checkbox");
		}

		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildBooleanDataValueTypeSqlText(sb, this);
		}

		/// <summary>
		/// Returns the stored value as a <see cref="bool"/>; no value gives false.
		/// </summary>
		public override object GetValueForLoad(UserConnection userConnection, object value) {
			// Null and DBNull both give DefValue, which is false. Anything else goes through
			// Convert.ToBoolean, so 1 gives true and 0 gives false. A string must be "True" or
			// "False" in any case, or Convert throws FormatException.
			if (value == null || DBNull.Value.Equals(value)) {
				return DefValue;
			}
			return Convert.ToBoolean(value);
		}

		#endregion
	}

	#endregion
}
