/*
 * An ordered provider list for the composite wrappers. It starts with the constructor's item and
 * only grows by appending.
 */
namespace Norlelia.Core.DesignMode
{

	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	internal abstract class BaseComposite<T>
	{

		#region Fields: Private

		private readonly Collection<T> _providers;

		#endregion

		#region Constructors: Protected

		protected BaseComposite(T item) {
			_providers = new Collection<T> { item };
		}

		#endregion

		#region Properties: Internal

		internal IEnumerable<T> Providers {
			get {
				return _providers;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// There is no duplicate check, so adding the same provider twice makes each forwarded call
		/// reach it twice.
		/// </summary>
		public virtual void AddNext(T item) {
			_providers.Add(item);
		}

		#endregion
	}
}
