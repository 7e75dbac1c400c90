/*
 * Time variant of the date and time type. It keeps the base type's storage and changes only the
 * key, name, caption, client type name, the Kind it reports and the editor used for it.
 */
namespace Norlelia.Core
{
	#region Class: TimeDataValueType

	/// <summary>
	/// Time values, kept in the date and time database type.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class TimeDataValueType : DateTimeDataValueType
	{
		#region Constructors: Public

		public TimeDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = TimeDataValueTypeUId;
			Name = "Time";
			Caption.SetResourceInfo("Norlelia.Core", "TimeDataValueType.Caption", true);
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.TIME";
			}
		}

		public override DateTimeValueKind Kind {
			get {
				return DateTimeValueKind.Time;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Editor shown for time columns in place of the base date and time editor.
		/// </summary>
		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("TimeEdit", "timeedit");
		}

		#endregion
	}

	#endregion
}
