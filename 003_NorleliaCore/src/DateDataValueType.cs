/*
 * Date-only variant of the date and time type: it keeps the base's DateTime value type and SQL
 * building, and replaces the UId, name, caption, client type name, value kind and editor.
 */
namespace Norlelia.Core
{
	#region Class: DateDataValueType

	/// <summary>
	/// Date values, kept in the date and time database type.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class DateDataValueType : DateTimeDataValueType
	{
		#region Constructors: Public

		public DateDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			// The base constructor runs first, so these assignments replace its DateTime UId and
			// name.
			UId = DateDataValueTypeUId;
			Name = "Date";
			Caption.SetResourceInfo("Norlelia.Core", "DateDataValueType.Caption", true);
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.DATE";
			}
		}

		public override DateTimeValueKind Kind {
			get {
				return DateTimeValueKind.Date;
			}
		}

		#endregion

		#region Methods: Protected

		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("DateEdit", "dateedit");
		}

		#endregion
	}

	#endregion
}
