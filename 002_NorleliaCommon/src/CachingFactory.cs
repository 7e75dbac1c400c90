using System;

namespace Norlelia.Common
{

	///<summary>
	/// Использует для генерации возвращаемого значения метод, заданный в конструкторе, используя переменную, получаемую из аргумента.
	///</summary>
	/// <typeparam name="TKeySource"> Тип вхдоного параметра, переменной, из которой составлябтся ключ.</typeparam>
	/// <typeparam name="TValue">Тип выходного параметра.</typeparam>
	/// <remarks>По полученному ключу осуществляется поиск конфигурации, если существует - возвращает из него, если нет - перезагружает конфигурацию, при условии успешной загрузки кеширует конфигурацию и её ключ.</remarks>
	internal static class CachingFactory {
		/// <summary>
		/// The returned function keeps one value for the last key only. For a key sequence A, A, B,
		/// A the factory runs for the first A, for B, and for A again.
		/// </summary>
		public static Func<TKeySource, TValue> Create<TKeySource, TValue>(Func<TKeySource, string> keyFormatter, Func<TValue> valueFactory) {
			var currentValue = new ResettableLazy<TValue>(valueFactory);
			string currentKey = null;
			// currentKey and currentValue are captured without locking, so concurrent callers can
			// interleave the key update and the reset.
			return (key) => {
				var keyString = keyFormatter(key);
				// A null formatted key never counts as a match, so each call that formats to null
				// resets the value.
				if (currentKey != null && currentKey.Equals(keyString)) {
					return currentValue.Value;
				} else {
					// Sets the new key before reading the value. If the factory throws, the key
					// stays set, and what happens on the next call depends on ResettableLazy.
					currentValue.Reset();
					currentKey = keyString;
					return currentValue.Value;
				}
			};
		}
	}
}
