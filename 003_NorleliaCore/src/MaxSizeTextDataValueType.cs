/*
 * Declares the text data value type of the largest size. It inherits the text type and sets
 * IsMaxSize instead of a Size. It also sets its identifier, name, caption resource and the type
 * name given to the client.
 */
namespace Norlelia.Core
{
	#region Class: MaxSizeTextDataValueType

	/// <summary>
	/// Text values of the largest size.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class MaxSizeTextDataValueType : TextDataValueType
	{
		#region Constructors: Public

		public MaxSizeTextDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = MaxSizeTextDataValueTypeUId;
			Name = "MaxSizeText";
			Caption.SetResourceInfo("Norlelia.Core", "MaxSizeTextDataValueType.Caption", true);
			IsMaxSize = true;
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.MAXSIZE_TEXT";
			}
		}

		#endregion
	}

	#endregion
}
