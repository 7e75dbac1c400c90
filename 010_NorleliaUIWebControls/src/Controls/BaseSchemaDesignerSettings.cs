namespace Norlelia.UI.WebControls.Controls
{

	using System;
	using Norlelia.Core;

	/// <summary>
	/// Базовый класс для настроек схем.
	/// </summary>
	/// <typeparam name="TSchema">Тип схемы.</typeparam>
	public class BaseSchemaDesignerSettings<TSchema> : BaseDesignerSettings
		where TSchema : Schema {

		#region Fields: Private

		private readonly Guid _uid;

		#endregion

		#region Constructors: Public

		/// <param name="uid">Идентификатор объекта.</param>
		public BaseSchemaDesignerSettings(Guid uid) {
			_uid = uid;
			// These overwrite the base field initializers, so the caption resource becomes the
			// schema type name plus "DesignerSettings.Caption", e.g.
			// "ClientUnitSchemaDesignerSettings.Caption".
			CaptionResourceManagerName = "Norlelia.WebApp";
			CaptionResourceItemName = typeof(TSchema).Name + "DesignerSettings.Caption";
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Уникальный идентификатор схемы.
		/// </summary>
		public override Guid UId {
			get {
				return _uid;
			}
		}

		#endregion
	}
}
