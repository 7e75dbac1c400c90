/*
 * Declares the long text data value type. It inherits the text type and changes only its
 * identifier, name, caption resource, size and the type name given to the client.
 */
namespace Norlelia.Core
{
	#region Class: LongTextDataValueType

	/// <summary>
	/// Text values of the size 500.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class LongTextDataValueType : TextDataValueType
	{
		#region Constructors: Public

		public LongTextDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = LongTextDataValueTypeUId;
			Name = "LongText";
			Caption.SetResourceInfo("Norlelia.Core", "LongTextDataValueType.Caption", true);
			// The size of 500 is what sets it apart from the 250 of the medium text type.
			Size = 500;
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.LONG_TEXT";
			}
		}

		#endregion
	}

	#endregion
}
