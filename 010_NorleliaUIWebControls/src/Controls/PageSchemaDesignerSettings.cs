/*
 * Settings for the page schema designer: a fixed UId, a caption taken from resources, and one
 * ShowControlTypes flag that is written to and read from profile data under the key W1.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;

	[DesignModeClass(ResourceManager = "Norlelia.WebApp")]
	[DesignModeProperty(Name = "ShowControlTypes", Group = "Appearance",
			MetaPropertyName = "W1", Position = 1, UsageType = DesignModeUsageType.Basic)]
	public class PageSchemaDesignerSettings : BaseDesignerSettings
	{
		#region Constants

		/// <summary>
		/// Key shared by WriteProfileData and ApplyProfileValue; both must use the same name.
		/// </summary>
		private const string ShowControlTypesPropertyName = "W1";

		#endregion

		#region Fields

		/// <summary>
		/// Fixed identity returned by UId, the same for every instance.
		/// </summary>
		private readonly Guid _uid = new Guid("{F981F437-6C62-4615-A976-47B421300983}");

		#endregion

		#region Properties

		public override Guid UId {
			get { return _uid; }
		}

		public bool ShowControlTypes { get; set; }

		#endregion

		#region Methods: Public

		public PageSchemaDesignerSettings() {
			CaptionResourceManagerName = "Norlelia.WebApp";
			CaptionResourceItemName = "PageSchemaDesignerSettings.Caption";
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyProfileValue(DataReader reader) {
			base.ApplyProfileValue(reader);
			switch (reader.CurrentName) {
				case ShowControlTypesPropertyName:
					// Reads the flag back only when the current profile entry carries this key.
					ShowControlTypes = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteProfileData(DataWriter writer) {
			base.WriteProfileData(writer);
			// false is passed as the default value argument.
			writer.WriteValue(ShowControlTypesPropertyName, ShowControlTypes, false);
		}

		#endregion
	}
}
