using System.Text;

namespace Norlelia.Core.DB
{
	#region Class: IndexHint

	/// <summary>
	/// Подсказка для явного использования индекса.
	/// </summary>
	public class IndexHint : BaseHint
	{
		#region Constructors: Public

		/// <summary>
		/// Конструктор по-умолчанию.
		/// </summary>
		public IndexHint() { }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="hint">Подсказка-источник свойств.</param>
		public IndexHint(IndexHint hint) {
			// Copies both properties; strings are immutable, so the copy does not share anything
			// that can change.
			SourceAlias = hint.SourceAlias;
			IndexName = hint.IndexName;
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="name">Имя индекса.</param>
		public IndexHint(string name) {
			// SourceAlias stays null here and can be set later.
			IndexName = name;
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Тип подсказки.
		/// </summary>
		/// <value>Значение типа <see cref="HintType"/>.</value>
		public override HintType HintType {
			get {
				return HintType.Index;
			}
		}

		/// <summary>
		/// Алиас таблицы, к которой добавляется подсказка в запросе.
		/// </summary>
		/// <value>Строковое значение.</value>
		public string SourceAlias { get; set; }

		/// <summary>
		/// Имя индекса.
		/// </summary>
		/// <value>Строковое значение.</value>
		public string IndexName { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Строит часть текста запроса с кодом подсказки.
		/// </summary>
		/// <param name="sb">Экземпляр класса StringBuilder</param>
		/// <param name="dbEngine">Экземпляр класса DBEngine</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildIndexHintSqlText(sb, this);
		}

		/// <summary>
		/// Возвращает копию текущего объекта в виде нового экземпляра.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public override object Clone() {
			return new IndexHint(this);
		}
		#endregion

	}

	#endregion

}
