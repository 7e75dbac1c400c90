namespace Norlelia.UI.WebControls.Controls
{
	using System;

	#region Class: ValueListSchemaDesignerSettings

	/// <summary>
	/// The settings of the value list schema designer that are kept in the user's profile.
	/// </summary>
	public class ValueListSchemaDesignerSettings : BaseDesignerSettings
	{
		private readonly Guid _uid = new Guid("{6B1E0F47-2C8A-4D3B-9E51-7A4F2C9D0E63}");

		#region Constructors: Public

		public ValueListSchemaDesignerSettings() {
			CaptionResourceManagerName = "Norlelia.WebApp";
			CaptionResourceItemName = "ValueListSchemaDesignerSettings.Caption";
		}

		#endregion

		#region Properties: Public

		public override Guid UId {
			get {
				return _uid;
			}
		}

		#endregion

	}

	#endregion
}
