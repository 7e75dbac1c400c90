/*
 * Describes the Guid database value type. The constructor fixes its identity, name, caption and
 * .NET type. SQL text building and DB data setup are handed back to the DBEngine passed in.
 * GetValueForLoad turns stored values into Guid, with Guid.Empty as the default.
 */
namespace Norlelia.Core
{
	using System;
	using System.Text;
	using Norlelia.Core.DB;

	#region Class: GuidDataValueType

	/// <summary>
	/// Unique identifier values; the base database type of identifiers and lookups.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	[IsBaseDBType]
	public class GuidDataValueType : DBDataValueType
	{
		#region Constructors: Public

		public GuidDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = GuidDataValueTypeUId;
			Name = "Guid";
			Caption.SetResourceInfo("Norlelia.Core", "GuidDataValueType.Caption", true);
			ValueType = typeof(Guid);
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.GUID";
			}
		}

		public override object DefValue {
			get {
				return Guid.Empty;
			}
		}

		#endregion

		#region Methods: Protected

		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("TextEdit", "textedit");
		}

		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildGuidDataValueTypeSqlText(sb, this);
		}

		/// <summary>
		/// Returns the stored value as a <see cref="Guid"/>; no value gives <see cref="Guid.Empty"/>.
		/// </summary>
		public override object GetValueForLoad(UserConnection userConnection, object value) {
			// Both a null reference and a database DBNull count as no value and yield DefValue, so
			// this method never returns null.
			if (value == null || DBNull.Value.Equals(value)) {
				return DefValue;
			}
			// A value already boxed as Guid is returned unchanged; anything else is parsed from
			// its string form, so text that is not a Guid makes the Guid constructor throw
			// FormatException.
			return value is Guid ? value : new Guid(value.ToString());
		}

		#endregion
	}

	#endregion
}
