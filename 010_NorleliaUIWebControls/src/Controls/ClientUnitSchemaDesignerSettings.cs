/*
 * Configures the client unit schema designer under a fixed GUID, with a caption item of
 * "ClientUnitSchemaDesignerSettings.Caption" from the "Norlelia.WebApp" resources.
 */
namespace Norlelia.UI.WebControls.Controls
{

	using System;
	using Norlelia.Core;

	/// <summary>
	/// Настройки конструктора схемы модуля.
	/// </summary>
	public class ClientUnitSchemaDesignerSettings : BaseSchemaDesignerSettings<ClientUnitSchema>
	{

		#region Constructors: Public

		public ClientUnitSchemaDesignerSettings() : base(new Guid("{2C0F7B6E-0FE1-44E8-B287-6CB1ADB98AF4}")) {
		}

		#endregion
	}
}
