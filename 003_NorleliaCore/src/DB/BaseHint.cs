using System;
using System.Text;

namespace Norlelia.Core.DB
{

	#region Class: BaseHint

	/// <summary>
	/// Подсказка для SQL-запроса.
	/// </summary>
	public abstract class BaseHint : ICloneable
	{

		#region Properties: Public

		/// <summary>
		/// Тип подсказки.
		/// </summary>
		/// <value>Значение типа <see cref="HintType"/>.</value>
		public virtual HintType HintType { get { return HintType.None; } }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Строит часть текста запроса, связанную с подсказкой.
		/// </summary>
		/// <param name="sb">Экземпляр класса StringBuilder</param>
		/// <param name="dbEngine">Экземпляр класса DBEngine</param>
		public abstract void BuildSqlText(StringBuilder sb, DBEngine dbEngine);

		/// <summary>
		/// Возвращает копию текущего объекта в виде нового экземпляра.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public abstract object Clone();

		#endregion

	}

	#endregion

}
