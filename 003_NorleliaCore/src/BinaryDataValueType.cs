/*
 * Describes the binary column type. The constructor sets its identifier, name, caption and
 * byte-array value type. The type reports itself as binary and names its client type and file
 * editor. Both SQL text and database data are handed to the DBEngine, which is given this
 * instance.
 */
namespace Norlelia.Core
{
	using System;
	using System.Text;
	using Norlelia.Core.DB;

	#region Class: BinaryDataValueType

	/// <summary>
	/// Binary values.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	[IsBaseDBType]
	public class BinaryDataValueType : DBDataValueType
	{
		#region Constructors: Public

		public BinaryDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = BinaryDataValueTypeUId;
			Name = "Binary";
			Caption.SetResourceInfo("Norlelia.Core", "BinaryDataValueType.Caption", true);
			ValueType = typeof(byte[]);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Always reported as binary, whatever the instance state. The client sees the type as BLOB
		/// and edits it with the file editor.
		/// </summary>
		public override bool IsBinary {
			get {
				return true;
			}
		}

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.BLOB";
			}
		}

		#endregion

		#region Methods: Protected

		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("FileEdit", "fileedit");
		}

		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildBinaryDataValueTypeSqlText(sb, this);
		}

		#endregion
	}

	#endregion
}
