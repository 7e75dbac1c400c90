/*
 * Holds the ribbon's state as fields. The server connection, the tab, the group, four buttons and
 * one toggle button are internal, so any class of the assembly can reach them. The custom property
 * name, the component container (which starts null) and the logger are private.
 */
#region

using Microsoft.Office.Tools.Ribbon;
using Norlelia.Tools.MSWordReportDesigner.Authorization;
using Norlelia.Tools.MSWordReportDesigner.Common;

#endregion

namespace Norlelia.Tools.MSWordReportDesigner
{
	#region Class: QualeTorRibbon

	/// <summary>
	/// The ribbon's fields: the controls the designer part builds and the state the ribbon part uses.
	/// </summary>
	public partial class QualeTorRibbon
	{

		#region Fields: Private

		private const string _customPropertyName = "QualeTorTemplateId";
		private System.ComponentModel.IContainer components = null;
		private Logger _logger;

		#endregion

		#region Fields: Internal

		internal ServiceModelConnection ServiceModelConnection;
		internal RibbonTab QualeTorTab;
		internal RibbonGroup QualeTorGroup;
		internal RibbonButton AuthorizatonButton;
		internal RibbonButton ExitButton;
		internal RibbonButton SelectTemplateButton;
		internal RibbonButton SaveAndUploadButton;
		internal RibbonToggleButton TemplateFieldsButton;

		#endregion

	}

	#endregion
}
