/*
 * Supplies designer settings for image list schemas: a fixed settings UId, plus the resource
 * manager and item names used to look up the settings caption.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#region Class: ImageListSchemaDesignerSettings

	public class ImageListSchemaDesignerSettings : BaseDesignerSettings
	{
		/// <summary>
		/// Returned by UId, so every instance reports the same identifier.
		/// </summary>
		private readonly Guid _uid = new Guid("{25386B69-8622-44EA-B27B-E8888E117940}");

		#region Constructors: Public

		public ImageListSchemaDesignerSettings() {
			CaptionResourceManagerName = "Norlelia.WebApp";
			CaptionResourceItemName = "ImageListSchemaDesignerSettings.Caption";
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
