using System.Text;

namespace Norlelia.Core.DB
{
	#region Class: NoLockHint

	/// <summary>
	/// Подсказка для реализации чтения данных без блокировки данных
	/// во время выполнения запроса.
	/// </summary>
	public class NoLockHint : BaseHint
	{
		#region Properties: Public

		/// <summary>
		/// Тип подсказки.
		/// </summary>
		/// <value>Значение типа <see cref="HintType"/>.</value>
		public override HintType HintType {
			get {
				return HintType.NoLock;
			}
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Строит часть текста запроса с кодом подсказки.
		/// </summary>
		/// <param name="sb">Экземпляр класса StringBuilder</param>
		/// <param name="dbEngine">Экземпляр класса DBEngine</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildNoLockHintSqlText(sb, this);
		}

		/// <summary>
		/// Возвращает копию текущего объекта в виде нового экземпляра.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public override object Clone() {
			// Carries no state, so a new instance is an exact copy.
			return new NoLockHint();
		}
		#endregion

	}

	#endregion

}
