/*
 * Declares the medium text data value type. It inherits the text type and changes only its
 * identifier, name, caption resource, a size of 250 and the type name given to the client.
 */
namespace Norlelia.Core
{
	#region Class: MediumTextDataValueType

	/// <summary>
	/// Text values of the size 250.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class MediumTextDataValueType : TextDataValueType
	{
		#region Constructors: Public

		public MediumTextDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = MediumTextDataValueTypeUId;
			Name = "MediumText";
			Caption.SetResourceInfo("Norlelia.Core", "MediumTextDataValueType.Caption", true);
			Size = 250;
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.MEDIUM_TEXT";
			}
		}

		#endregion
	}

	#endregion
}
