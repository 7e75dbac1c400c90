/*
 * Forwards every IEnumerator<T> member, Dispose included, to an inner enumerator, so callers
 * receive a separate object that cannot be cast to the inner enumerator's concrete type.
 */
using System.Collections;
using System.Collections.Generic;

namespace Norlelia.Common.Collections {
	internal sealed class EnumeratorWrapper<T> : IEnumerator<T>
	{
		private readonly IEnumerator<T> _enumerator;

		public EnumeratorWrapper(IEnumerator<T> enumerator)
		{
			_enumerator = enumerator;
		}

		public T Current => _enumerator.Current;
		object IEnumerator.Current => Current;

		public void Dispose()
		{
			_enumerator.Dispose();
		}

		public void Reset()
		{
			_enumerator.Reset();
		}

		public bool MoveNext()
		{
			return _enumerator.MoveNext();
		}
	}
}
