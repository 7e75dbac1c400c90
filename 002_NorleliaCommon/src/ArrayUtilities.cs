using System;
using System.Collections.Generic;
using Norlelia.Common;

namespace Norlelia.Common
{

	/// <summary>
	///	Утилиты для создания и работы с массивами.
	/// </summary>
	public static class ArrayUtilities {

		#region Methods: Public

		/// <summary>
		/// Сравнивает элементы массивов.
		/// </summary>
		/// <typeparam name="T">Тип элементов.</typeparam>
		/// <param name="source">Первый массив.</param>
		/// <param name="target">Второй массив.</param>
		/// <returns>true, если массивы равны, в противном случае false.</returns>
		public static bool Equals<T>(this T[] source, T[] target) {
			// Elements are compared with the type's default equality. Null arrays are not checked
			// and fail on Length.
			return Equals(source, target, EqualityComparer<T>.Default);
		}

		/// <summary>
		/// Сравнивает элементы массивов.
		/// </summary>
		/// <typeparam name="T">Тип элементов.</typeparam>
		/// <param name="source">Первый массив.</param>
		/// <param name="target">Второй массив.</param>
		/// <param name="comparer">Компаратор для элементов типа <paramref name="T"/>.</param>
		/// <returns>true, если массивы равны, в противном случае false.</returns>		
		public static bool Equals<T>(this T[] source, T[] target, IEqualityComparer<T> comparer) {
			// Arrays of different length are never equal. Two empty arrays are equal.
			if (source.Length != target.Length) {
				return false;
			}
			for (int i = 0; i < source.Length; i++) {
				// Stops at the first mismatching position. Order matters, so {1,2} and {2,1} are
				// not equal.
				if (!comparer.Equals(source[i], target[i])) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		///	Получение элемента массива с защитой от выхода за пределы границ массива.
		/// </summary>
		/// <param name="source">Массив-источник данных.</param>
		/// <param name="index">Индекс элемента, который необходимо вернуть.</param>
		/// <param name="defaultValue">Значение по умолчанию, которое будет возвращено в случае выхода за пределы массива.</param>
		/// <returns>
		///	При <paramref name="index"/> большем или равном нулю и <paramref name="index"/> меньшем длины массива,
		///	возвращается значение элемента массива по указанному индексу.
		///	В противном случае возвращается <paramref name="defaultValue"/>.
		/// </returns>
		public static T GetElement<T>(this T[] source, int index, T defaultValue) { 
			// Any negative index or index past the end returns defaultValue instead of throwing.
			// For a 3-element array, indexes -1 and 3 both give the default.
			if ((index < 0) || (index >= source.Length)) {
				return defaultValue;
			}
			return source[index];
		}
		#endregion

	}

}
