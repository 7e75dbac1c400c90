/*
 * Declares the lookup data value type, a reference to a record of another entity. It builds on the
 * Guid type, so values are record identifiers. It overrides its identity, the lookup flag, the
 * client type name and the editor.
 */
namespace Norlelia.Core
{
	#region Class: LookupDataValueType

	/// <summary>
	/// Reference to a record of another entity schema, kept as the record identifier.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class LookupDataValueType : GuidDataValueType
	{
		#region Constructors: Public

		public LookupDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = LookupDataValueTypeUId;
			Name = "Lookup";
			Caption.SetResourceInfo("Norlelia.Core", "LookupDataValueType.Caption", true);
		}

		#endregion

		#region Properties: Public

		public override bool IsLookup {
			get {
				return true;
			}
		}

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.LOOKUP";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// A lookup gets a lookup editor, not the text editor that the localizable types use.
		/// </summary>
		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("LookupEdit", "lookupedit");
		}

		#endregion
	}

	#endregion
}
