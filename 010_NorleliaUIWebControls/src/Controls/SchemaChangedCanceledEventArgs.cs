using System;
using Norlelia.Common;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: SchemaChangedCanceledEventArgs

	/// <summary>
	/// Предоставляет данные для события 
	/// <see cref="IDesignModeManager.SchemaChangedCanceled">SchemaChangedCanceled</see>.
	/// </summary>
	public class SchemaChangedCanceledEventArgs : EventArgs
	{

		#region Properties: Public

		/// <summary>
		/// Возвращает или задает тип сообщения.
		/// </summary>
		public MessageType MessageType {get; set;}

		/// <summary>
		/// Возвращает или задает сообщение об ошибке.
		/// </summary>
		public string Message {get; set;}

		/// <summary>
		/// Возвращает или задает заголовок сообщения.
		/// </summary>
		public string Title {get; set;}

		/// <summary>
		/// Возвращает или задает имя свойства проектируемого тега.
		/// </summary>
		public string ProperyName {get; set;}

		/// <summary>
		/// Возвращает или задает измененное значение свойства проектируемого тега.
		/// </summary>
		public object ProperyValue {get; set;}

		#endregion

	}

	#endregion
}
