/*
 * Defines the short text data value type: the constructor fixes its UId, its name, a
 * resource-based caption and a size of 50, and the client side receives its own type name string.
 */
namespace Norlelia.Core
{
	#region Class: ShortTextDataValueType

	/// <summary>
	/// Text values of the size 50.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class ShortTextDataValueType : TextDataValueType
	{
		#region Constructors: Public

		public ShortTextDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = ShortTextDataValueTypeUId;
			Name = "ShortText";
			Caption.SetResourceInfo("Norlelia.Core", "ShortTextDataValueType.Caption", true);
			Size = 50;
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.SHORT_TEXT";
			}
		}

		#endregion
	}

	#endregion
}
