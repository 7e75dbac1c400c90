namespace Norlelia.Core.ServiceModelContract
{
	/// <summary>
	/// Represents SDK workspace types.
	/// </summary>
	public enum WorkspaceItemType
	{
		/// <summary>
		/// Sql script.
		/// </summary>
		SqlScript = 0,

		/// <summary>
		/// Data package.
		/// </summary>
		SchemaData = 1,

		/// <summary>
		/// Additional assemblies.
		/// </summary>
		Assembly = 2,

		/// <summary>
		/// Database object schema.
		/// </summary>
		EntitySchema = 3,

		/// <summary>
		/// UI schema.
		/// </summary>
		ClientUnitSchema = 4,

		/// <summary>
		/// Source code schema.
		/// </summary>
		SourceCodeSchema = 5,

		/// <summary>
		/// Business-process object schema.
		/// </summary>
		ProcessSchema = 6,

		/// <summary>
		/// DCM schema.
		/// </summary>
		DcmSchema = 7,
		
		/// <summary>
		/// Human task schema.
		/// </summary>
		ProcessUserTaskSchema = 8,

		/// <summary>
		/// Campaign schema.
		/// </summary>
		CampaignSchema = 9,

		/// <summary>
		/// Service schema.
		/// </summary>
		ServiceSchema = 10,

		/// <summary>
		/// Add-on schema.
		/// </summary>
		AddonSchema = 11,
		
		/// <summary>
		/// Copilot intent schema.
		/// </summary>
		CopilotIntentSchema = 12,

		/// <summary>
		/// Localization schema.
		/// </summary>
		LocalizationSchema = 13
	}
}
