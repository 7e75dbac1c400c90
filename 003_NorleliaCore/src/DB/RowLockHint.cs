using System.Text;

namespace Norlelia.Core.DB
{
	#region Class: RowLockHint

	/// <summary>
	/// Подсказка указывает на использование блокировок на уровне отдельных строк
	/// в таблицах и представлениях.
	/// </summary>
	public class RowLockHint : BaseHint
	{
		#region Properties: Public

		/// <summary>
		/// Тип подсказки.
		/// </summary>
		/// <value>Значение типа <see cref="HintType"/>.</value>
		public override HintType HintType {
			get {
				return HintType.RowLock;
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
			dbEngine.BuildRowLockHintSqlText(sb, this);
		}

		/// <summary>
		/// Возвращает копию текущего объекта в виде нового экземпляра.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public override object Clone() {
			// Carries no state, so a new instance is an exact copy.
			return new RowLockHint();
		}
		#endregion

	}

	#endregion

}
