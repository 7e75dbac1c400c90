namespace Norlelia.UI.WebControls.Controls
{
	using System;

	/// <summary>
	/// Класс аргументов базового элемента схемы пользовательского интерфейса.
	/// </summary>
	public class BaseSchemaItemEventArgs : EventArgs
	{

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса.
		/// </summary>
		public BaseSchemaItemEventArgs()
		{
			// Deleting is off and adding is on unless a handler changes them; the move flags keep
			// the bool default of false, so moving is also off by default.
			CanDeleteItem = false;
			CanAddItem = true;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Возвращает, или задает флаг, определяющий, может ли в схему быть добавлен элемент.
		/// </summary>
		public bool CanAddItem { get; set; }

		/// <summary>
		/// Возвращает, или задает флаг, определяющий, можно ли перемещать элемент вверх.
		/// </summary>
		public bool CanMoveUpItem { get; set; }

		/// <summary>
		/// Возвращает, или задает флаг, определяющий, можно ли перемещать элемент вниз.
		/// </summary>
		public bool CanMoveDownItem { get; set; }

		/// <summary>
		/// Возвращает, или задает флаг, определяющий, можно ли удалить выделенный элемент.
		/// </summary>
		public bool CanDeleteItem { get; set; }

		#endregion

	}
}
