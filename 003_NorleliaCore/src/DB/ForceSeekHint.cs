using System.Text;

namespace Norlelia.Core.DB
{
	#region Class: ForceSeekHint

	/// <summary>
	/// Подсказка для использования операции поиска по индексу над любыми данными.
	/// </summary>
	public class ForceSeekHint : BaseHint
	{
		#region Properties: Public

		/// <summary>
		/// Тип подсказки.
		/// </summary>
		/// <value>Значение типа <see cref="HintType"/>.</value>
		public override HintType HintType {
			get {
				return HintType.ForceSeek;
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
			dbEngine.BuildForceSeekHintSqlText(sb, this);
		}

		/// <summary>
		/// Возвращает копию текущего объекта в виде нового экземпляра.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public override object Clone() {
			// Clones are new instances because the hint has no state.
			return new ForceSeekHint();
		}
		#endregion

	}

	#endregion

}
