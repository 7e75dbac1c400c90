namespace Norlelia.Core.DB
{
	#region Class: Hints

	/// <summary>
	/// Набор методов расширения и фабрик подсказок.
	/// </summary>
	public static class Hints
	{
		#region Properties: Public Static

		/// <summary>
		/// One instance is shared by every caller, so changing it would change every query that
		/// uses it.
		/// </summary>
		private static readonly ForceSeekHint _forceSeekHint = new ForceSeekHint();

		/// <summary>
		/// Фабрика - получения экземпляра подсказки "использовать поиск по индексу" <see cref="ForceSeekHint"/>.
		/// </summary>
		/// <value>
		/// Экземпляр <see cref="ForceSeekHint"/>.
		/// </value>
		public static ForceSeekHint ForceSeek {
			get {
				return _forceSeekHint;
			}
		}

		private static readonly NoLockHint _noLockHint = new NoLockHint();

		/// <summary>
		/// Фабрика - получения экземпляра подсказки "использовать чтение без блокировки данных" <see cref="NoLockHint"/>.
		/// </summary>
		/// <value>
		/// Экземпляр <see cref="NoLockHint"/>.
		/// </value>
		public static NoLockHint NoLock {
			get {
				return _noLockHint;
			}
		}

		private static readonly RowLockHint _rowLockHint = new RowLockHint();

		/// <summary>
		/// Фабрика - получения экземпляра подсказки "использовать блокировку строк в таблицах и представлениях" <see cref="RowLockHint"/>.
		/// </summary>
		/// <value>
		/// Экземпляр <see cref="RowLockHint"/>.
		/// </value>
		public static RowLockHint RowLock {
			get {
				return _rowLockHint;
			}
		}

		#endregion

		#region Methods: Public Static

		/// <summary>
		/// Фабрика - получения экземпляра подсказки для поиска по индексу указанному явно <see cref="IndexHint"/>.
		/// </summary>
		/// <param name="name">Имя индекса.</param>
		/// <returns>Экземпляр <see cref="IndexHint"/>.</returns>
		public static IndexHint Index(string name) {
			// Unlike the fixed hints, a new instance is returned each time because it carries a
			// name and a settable alias.
			return new IndexHint(name);
		}

		#endregion
	}

	#endregion

}
