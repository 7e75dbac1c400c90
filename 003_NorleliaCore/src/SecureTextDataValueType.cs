namespace Norlelia.Core
{
	#region Class: SecureTextDataValueType

	/// <summary>
	/// Text values that are secret (passwords and the like): shown as their display value only.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class SecureTextDataValueType : TextDataValueType
	{
		#region Constructors: Public

		public SecureTextDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = SecureTextDataValueTypeUId;
			Name = "SecureText";
			Caption.SetResourceInfo("Norlelia.Core", "SecureTextDataValueType.Caption", true);
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.SECURE_TEXT";
			}
		}

		#endregion
	}

	#endregion
}
