/*
 * Wraps a Lazy<T> that can be discarded and rebuilt from the same factory, so the next Value read
 * after Reset runs the factory again.
 */
namespace Norlelia.Common
{
	using System;

	internal class ResettableLazy<T>
	{

		#region Fields: Private

		private volatile Lazy<T> _lazy;

		private readonly Func<T> _valueFactory;

		#endregion

		#region Constructors: Public

		public ResettableLazy(Func<T> valueFactory)
		{
			_valueFactory = valueFactory;
			InitLazyValue();
		}

		#endregion

		#region Properties: Public

		public T Value => _lazy.Value;

		#endregion

		#region Methods: Private

		private void InitLazyValue()
		{
			_lazy = new Lazy<T>(_valueFactory);
		}

		#endregion

		#region Methods: Public

		public void Reset()
		{
			// An uncreated Lazy is already fresh, so it is kept as is.
			if (_lazy.IsValueCreated) {
				InitLazyValue();
			}
		}

		#endregion
	}
}
