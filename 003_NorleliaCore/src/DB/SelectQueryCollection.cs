namespace Norlelia.Core.DB
{
	using System;
	using System.Collections.ObjectModel;

	#region Class: SelectQueryCollection

	/// <summary>
	/// Коллекция запросов на выборку (для операции UNION).
	/// </summary>
	public class SelectQueryCollection : Collection<Select>, ICloneable
	{
		#region Constructors: Public

		/// <summary>
		/// Инициализирует пустую коллекцию.
		/// </summary>
		public SelectQueryCollection() {
		}

		/// <summary>
		/// Инициализирует коллекцию копиями запросов источника.
		/// </summary>
		/// <param name="source">Коллекция-источник.</param>
		public SelectQueryCollection(SelectQueryCollection source) {
			foreach (Select select in source) {
				Add(new Select(select));
			}
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public object Clone() {
			return new SelectQueryCollection(this);
		}

		#endregion
	}

	#endregion
}
