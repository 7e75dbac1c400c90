using System;
using System.Collections.ObjectModel;

namespace Norlelia.UI.WebControls.Controls
{

	#region Class: SchemaChangedEventArgs

	/// <summary>
	/// Предоставляет данные о том, что схема была изменена.
	/// </summary>
	public class SchemaChangedEventArgs : EventArgs
	{

		/// <summary>
		/// Created on first access, so Items is never null.
		/// </summary>
		private Collection<object> _items;

		#region Properties: Public

		/// <summary>
		/// Возвращает коллекцию объектов дизайна, переданную в процессе выполнения события 
		/// <see cref="IDesignModeManager.SchemaChanged">SchemaChanged</see>.
		/// </summary>
		/// <value>Коллекция объектов дизайна.</value>
		public Collection<object> Items {
			get {
				// Example: a property change adds the edited schema here as the only item.
				return _items ?? (_items = new Collection<object>());
			}
		}

		/// <summary>
		/// Возвращает или задает причину изменения свойств.
		/// </summary>
		public SchemaChangeCause Cause {get; set;}

		/// <summary>
		/// Возвращает свойство проектируемого тега с измененным значением.
		/// </summary>
		public string ProperyName {get; set;}

		/// <summary>
		/// Возвращает измененное значение свойства проектируемого тега.
		/// </summary>
		public string ProperyValue {get; set;}

		/// <summary>
		/// Возвращает значение изменяемого параметра до его изменения.
		/// </summary>
		public object ProperyOldValue {get; set;}

		#endregion

	}

	#endregion
}
