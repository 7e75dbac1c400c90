using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Norlelia.Core.DB
{
	#region Class: HintCollection

	/// <summary>
	/// Коллекция подсказок.
	/// </summary>
	public class HintCollection : Collection<BaseHint>, ICloneable
	{

		#region Constructors: Public

		/// <summary>
		/// Конструктор по-умолчанию.
		/// </summary>
		public HintCollection() : base() { }

		/// <summary>
		/// Конструктор, наполняющий коллекцию первоначальным набором данных.
		/// </summary>
		/// <param name="source">Ипереруемая коллекция, содержащая данные <see cref="BaseHint"/></param>
		public HintCollection(IEnumerable<BaseHint> source) : base() {
			foreach (var hint in source) {
				// The cast is needed because Clone returns object.
				Add((BaseHint)hint.Clone());
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает копию объекта.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public object Clone() {
			return new HintCollection(this);
		}

		#endregion

	}

	#endregion

}
