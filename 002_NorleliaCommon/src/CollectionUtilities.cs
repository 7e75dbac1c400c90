using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Norlelia.Common;

namespace Norlelia.Common
{

	/// <summary>
	///	Утилиты для работы с коллекциями.
	/// </summary>
	public static class CollectionUtilities {

		#region Methods: Private

		/// <summary>
		/// Waits for a slot before starting, so at most the semaphore count of actions run at once.
		/// The finally frees the slot even when the action faults.
		/// </summary>
		private static async Task ProcessItemAsync<T>(T item, Func<T, Task> action, SemaphoreSlim semaphore) {
			await semaphore.WaitAsync().ConfigureAwait(false);
			try {
				// Task.Run moves any synchronous part of the action off the calling thread.
				await Task.Run(() => action(item)).ConfigureAwait(false);
			}
			finally {
				semaphore.Release();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Добавляет диапазон элементов.
		/// </summary>
		/// <param name="source">Коллекция.</param>
		/// <param name="collection">Коллекция добавляемых элементов.</param>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <exception cref="ArgumentNullException"><paramref name="collection"/> равен null.</exception>
		public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> collection) {
			// A null source throws NullReferenceException on the first Add, not
			// ArgumentNullException.
			ValidateUtilities.CheckArgumentNull(collection, "collection");
			foreach (T item in collection) {
				source.Add(item);
			}
		}

		/// <summary>
		/// Removes the elements from the collection.
		/// </summary>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <param name="source">Коллекция.</param>
		/// <param name="collection">Коллекция удаляемых элементов.</param>
		public static void RemoveRange<T>(this ICollection<T> source, IEnumerable<T> collection) {
			ValidateUtilities.CheckArgumentNull(collection, "collection");
			foreach (T item in collection) {
				// Only one occurrence is removed per item, so a duplicate in source survives one
				// matching item.
				source.Remove(item);
			}
		}

		/// <summary>
		/// Добавляет элемент в конец коллекции, если такого элемента еще нет.
		/// </summary>
		/// <param name="source">Коллекция, в которую добавляем элемент.</param>
		/// <param name="item">Добавляемый элемент.</param>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <returns>
		/// True - если элемент был добавлен, иначе - False
		/// </returns>
		public static bool AddIfNotExists<T>(this ICollection<T> source, T item) {
			// Contains uses the collection's own equality, which is linear for lists and hashed
			// for sets.
			if (source.Contains(item)) {
				return false;
			}
			source.Add(item);
			return true;
		}

		/// <summary>
		/// For each element add elements from specified <paramref name="collection"/> that are absent in collection.
		/// </summary>
		/// <param name="source">Collection to which add the values.</param>
		/// <param name="collection">Collection of element to add.</param>
		/// <typeparam name="T">Type of collection items.</typeparam>
		/// <see cref="ICollection{T}.Contains(T)"/>
		public static void AddRangeIfNotExists<T>(this ICollection<T> source, IEnumerable<T> collection) {
			// Items are checked as they are added, so duplicates inside collection are added once.
			// A null collection throws NullReferenceException.
			foreach (T item in collection) {
				if (!source.Contains(item)) {
					source.Add(item);
				}
			}
		}

		/// <summary>
		/// Ищет первое вхождение элемента, удовлетворяющего условиям <paramref name="match"/>, и возвращает его.
		/// </summary>
		/// <param name="source">Коллеция, в которой будет производиться поиск.</param>
		/// <param name="match">Метод, определяющий условия поиска.</param>
		/// <returns>Первый найденный элемент, удовлетворяющий условиям поиска, или значение по умолчанию, если ни один элемент не был найден.</returns>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <exception cref="ArgumentNullException"><paramref name="match"/> равен null.</exception>
		public static T Find<T>(this IEnumerable<T> source, Predicate<T> match) {
			ValidateUtilities.CheckArgumentNull(match, "match");
			foreach (T item in source) {
				if (match(item)) {
					return item;
				}
			}
			// No match gives default(T), which cannot be told apart from a matching default item.
			// Use the overload with defValue when that matters.
			return default(T);
		}

		public static T Find<T>(this IEnumerable<T> source, Predicate<T> match, T defValue)
		{
			ValidateUtilities.CheckArgumentNull(match, "match");
			foreach (T item in source)
			{
				if (match(item))
				{
					return item;
				}
			}
			return defValue;
		}

		/// <summary>
		/// Выполняет заданное действие для каждого элемента коллекции.
		/// </summary>
		/// <param name="source">Коллекция элементов.</param>
		/// <param name="action">Выполняемое действие для каждого элемента.</param>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <exception cref="InvalidOperationException"><paramref name="action"/> равен null.</exception>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(action, "action");
			foreach (T item in source) {
				action(item);
			}
		}

		/// <summary>
		/// Выполняет заданное действие для указанных элементов коллекции.
		/// </summary>
		/// <param name="source">Коллекция элементов.</param>
		/// <param name="match">Условие, определяющее, для каких элементов будет выполнено действие.</param>
		/// <param name="action">Выполняемое действие.</param>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <exception cref="InvalidOperationException"><paramref name="action"/> равен null.</exception>
		public static void ForEach<T>(this IEnumerable<T> source, Predicate<T> match, Action<T> action) {
			ValidateUtilities.CheckArgumentNull(match, "match");
			ValidateUtilities.CheckArgumentNull(action, "action");
			foreach (T item in source) {
				if (match(item)) {
					action(item);
				}
			}
		}

		/// <summary>
		/// Выполняет заданное действие для каждого элемента коллекции асинхронно.
		/// </summary>
		/// <param name="source">Коллекция элементов.</param>
		/// <param name="action">Выполняемое действие для каждого элемента.</param>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <exception cref="InvalidOperationException"><paramref name="action"/> равен null.</exception>
		public static Task ForEachAsync<T>(this IEnumerable<T> source, Func<T, Task> action) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(action, "action");
			// All actions start immediately without a limit on how many run at once. Faults are
			// combined into the returned task.
			return Task.WhenAll(source.Select(action));
		}

		/// <summary>
		/// Выполняет заданное действие для каждого элемента коллекции асинхронно, параллельно
		/// в количестве потоков не больше числа процессоров.
		/// </summary>
		/// <param name="source">Коллекция элементов.</param>
		/// <param name="action">Выполняемое действие для каждого элемента.</param>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <exception cref="InvalidOperationException"><paramref name="action"/> равен null.</exception>
		public static Task ParallelForEachAsync<T>(this IEnumerable<T> source, Func<T, Task> action) {
			// Limits concurrency to the processor count. For example, 8 cores allow 8 actions at a
			// time.
			return ParallelForEachAsync(source, action, Environment.ProcessorCount);
		}

		/// <summary>
		/// Выполняет заданное действие для каждого элемента коллекции асинхронно, параллельно
		/// в количестве потоков не больше чем было передано.
		/// </summary>
		/// <param name="source">Коллекция элементов.</param>
		/// <param name="action">Выполняемое действие для каждого элемента.</param>
		/// <param name="maxDegreeOfParallelism">Максимальное количество одновременных потоков.</param>
		/// <typeparam name="T">Тип элементов коллекции.</typeparam>
		/// <exception cref="InvalidOperationException"><paramref name="action"/> равен null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="maxDegreeOfParallelism"/> значение не больше 0.</exception>
		public static Task ParallelForEachAsync<T> (this IEnumerable<T> source, Func<T, Task> action, int maxDegreeOfParallelism) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(action, "action");
			// Zero or negative throws. A value of 1 runs the items one at a time.
			if (maxDegreeOfParallelism < 1) {
				throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
			}
			SemaphoreSlim semaphore = new SemaphoreSlim(maxDegreeOfParallelism);
			// Every item gets a waiting task at once. The semaphore limits running actions, not
			// how many tasks are created.
			return Task.WhenAll(
				source.Select(item => ProcessItemAsync(item, action, semaphore))
			);
		}

		/// <summary>
		/// Возвращает все элементы коллекции преобразованные к строке.
		/// </summary>
		/// <param name="source">Коллекция элементов.</param>
		/// <typeparam name="T"></typeparam>
		/// <exception cref="ArgumentNullException"><paramref name="spource"/> равен null.</exception>
		public static string GetItemsString<T>(this IEnumerable<T> source)
		{
			var sb = new StringBuilder();
			foreach (var item in source)
			{
				// Adds the separator only when the builder already has text, so there is none
				// before the first item. Items that print as empty strings still count, because
				// the separator depends on the builder's length.
				sb = StringUtilities.AppendIfNotEmpty(sb, ", ");
				sb = sb.Append(item);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Возвращает все элементы коллекции преобразованные к строке с разделителем.
		/// </summary>
		/// <param name="source">Коллекция элементов.</param>
		/// <param name="delimiter">Переводная строка</param>
		/// <typeparam name="T"></typeparam>
		/// <exception cref="ArgumentNullException"><paramref name="spource"/> равен null.</exception>
		public static string GetItemsString<T>(this IEnumerable<T> source, string delimiter)
		{
			var sb = new StringBuilder();
			foreach (var item in source)
			{
				// Same rule as the overload above, with a caller-supplied delimiter. A null source
				// throws when enumerated.
				sb = StringUtilities.AppendIfNotEmpty(sb, delimiter);
				sb = sb.Append(item);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Determines if <see cref="IEnumerable{T}"/> contains the <paramref name="item"/>.
		/// </summary>
		/// <param name="source">Enumerable items.</param>
		/// <param name="item">Item for check.</param>
		/// <returns>true - if contains, false - otherwise.</returns>
		public static bool Contains(this IEnumerable<Guid> source, Guid item)
		{
			// Linear scan that stops at the first equal Guid.
			foreach (Guid enumerableItem in source) {
				if (enumerableItem == item) {
					return true;
				}
			}
			return false;
		}
	
		/// <summary>
		/// Разбивает исходный перечислимый набор на коллекцию перечислимых наборов
		/// по chunkSize элементов в каждом.
		/// </summary>
		/// <typeparam name="T">Тип содержимого списка элементов.</typeparam>
		/// <param name="source">Исходный перечислимый набор.</param>
		/// <param name="chunkSize">Размер частицы.</param>
		/// <returns>Перечислимый набор из перечислимых наборов по chunkSize элементов.</returns>
		public static IEnumerable<IEnumerable<T>> SplitOnChunks<T>(this IEnumerable<T> source, int chunkSize) {
			// Checks run only on the first enumeration, because this is an iterator method.
			ValidateUtilities.CheckArgumentNull(source, "source");
			if (chunkSize < 1) {
				throw new ArgumentOutOfRangeException("chunkSize");
			}
			// Each full chunk is a new array, so chunks already returned are not changed by later
			// items.
			T[] chunk = new T[chunkSize];
			int count = 0;
			foreach (var item in source) {
				chunk[count] = item;
				count++;
				if (count == chunkSize) {
					yield return chunk;
					chunk = new T[chunkSize];
					count = 0;
				}
			}
			// With 7 items and a chunkSize of 3 the result is [3],[3],[1]. The tail is copied to
			// an array of exactly count items.
			if (count > 0) {
				// Never true here, because a full chunk is returned and reset inside the loop.
				if (count == chunkSize) {
					yield return chunk;
				} else {
					var chunkTail = new T[count];
					Array.Copy(chunk, chunkTail, count);
					yield return chunkTail;
				}
			}
		}

		/// <summary>
		/// Разбивает коллекцию на <see cref="part"/> равных или примерно равных частей.
		/// </summary>
		/// <typeparam name="T">Тип содержимого списка элементов.</typeparam>
		/// <param name="source">Исходный перечислимый набор.</param>
		/// <param name="part">Количество частей.</param>
		public static IEnumerable<IEnumerable<T>> SplitOnParts<T>(this IEnumerable<T> source, int part)
		{
			int divRemResult;
			// With 10 items in 3 parts: 10/3 gives 3 remainder 1, so the size is 4 and the parts
			// are 4, 4 and 2. The size is rounded up, so fewer parts than asked can come back: 9
			// items in 4 parts gives 3,3,3. A part of 0 throws DivideByZeroException.
			int mainChunkSize = Math.DivRem(source.Count(), part, out divRemResult);
			int chunk = (divRemResult > 0 ? mainChunkSize + 1 : mainChunkSize);
			// Count() above already enumerated source once, so a non-list source is enumerated
			// twice.
			var sourceList = source as List<T> ?? source.ToList();
			int i = 0;
			while (i < sourceList.Count)
			{
				// Each part is a lazy Skip/Take over the list and reflects the list's contents
				// when it is enumerated.
				yield return sourceList.Skip((i)).Take((chunk));
				i += chunk;
			}
		}

		/// <summary>
		/// Определяет наличие в перечислении хотя бы одного элемента.
		/// </summary>
		/// <param name="source">Перечислимый источник.</param>
		/// <returns>True, если в перечислении есть хотя бы один элемент, иначе False.</returns>
		public static bool IsNotEmpty(this IEnumerable source) {
			// Only the first element is read, and the enumerator is not disposed.
			var enumerator = source.GetEnumerator();
			return enumerator.MoveNext();
		}

        /// <summary>
        /// Determines that the enumeration doesn't contain any items.
        /// </summary>
        /// <param name="source">Enumerable source.</param>
        /// <returns>True - enumeration doesn't contains any items, False - otherwise.</returns>
        public static bool IsEmpty(this IEnumerable source)
		{
			return !source.IsNotEmpty();
		}

		/// <summary>
		/// Determines whether the enumeration is <b>null</b> or doesn't contain any items.
		/// </summary>
		/// <param name="source">Enumerable source.</param>
		/// <returns>True - the enumeration is <b>null</b> or doesn't contain any items, False - otherwise.</returns>
		public static bool IsNullOrEmpty(this IEnumerable source) {
			// Null counts as empty rather than throwing.
			if (source == null) {
				return true;
			}
			return source.IsEmpty();
		}

		/// <summary>
		/// Compares two enumerations.
		/// </summary>
		/// <typeparam name="TFirst">Type of the first enumerable items.</typeparam>
		/// <typeparam name="TSecond">Type of the second enumerable items.</typeparam>
		/// <param name="source">The first enumeration.</param>
		/// <param name="secondSource">The second enumeration.</param>
		/// <param name="comparePredicate">Comparing predicate.</param>
		/// <returns>True - both enumerations are equal, False - enumerations are different.</returns>
		/// <remarks>Items are compared pairwise by position until the shorter enumeration ends.</remarks>
		/// <exception cref="ArgumentNullOrEmptyException">First or second enumeration is <b>null</b>.</exception>
		public static bool CompareZip<TFirst, TSecond>(this IEnumerable<TFirst> source, IEnumerable<TSecond> secondSource,
				Func<TFirst, TSecond, bool> comparePredicate) {
			if (source == null) {
				throw new ArgumentNullOrEmptyException("source");
			}
			if (secondSource == null) {
				throw new ArgumentNullOrEmptyException("secondSource");
			}
			using (var sourceItemsEnumerator = source.GetEnumerator())
			using (var secondSourceItemsEnumerator = secondSource.GetEnumerator()) {
				// Stops when either sequence ends, so sequences of different length still compare
				// equal when their common prefix matches. [1,2] and [1,2,3] give true.
				while (sourceItemsEnumerator.MoveNext() && secondSourceItemsEnumerator.MoveNext()) {
					if (!comparePredicate(sourceItemsEnumerator.Current, secondSourceItemsEnumerator.Current)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns items of the first enumeration that match no item of the second enumeration.
		/// </summary>
		/// <typeparam name="T">Type of the enumerable items.</typeparam>
		/// <param name="source">The first enumeration.</param>
		/// <param name="secondSource">The second enumeration.</param>
		/// <param name="comparer">Comparing predicate.</param>
		/// <returns>Items of the first enumeration absent in the second enumeration.</returns>
		/// <remarks>Every items of first enumeration will be compared with every items of second enumeration.</remarks>
		/// <exception cref="ArgumentNullException">First or second enumeration is <b>null</b>.</exception>
		public static IEnumerable<T> Except<T>(this IEnumerable<T> source, IEnumerable<T> secondSource, Func<T, T, bool> comparer)
		{
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(secondSource, "secondSource");
			// An empty second sequence returns the same source object, not a filtered copy.
			if (secondSource.IsEmpty()) {
				return source;
			}
			// Each source item is tested against every second item, so the cost is size × size.
			// Counting also runs the comparer over the whole second sequence instead of stopping
			// at the first match. The result is lazy.
			return source.Where(
				sourceItem => secondSource.Count(secondSourceItem => comparer(sourceItem, secondSourceItem)) == 0);
		}

		/// <summary>
		/// Tries to get collection item by index.
		/// </summary>
		/// <typeparam name="TItem">Item type.</typeparam>
		/// <param name="source">Source collection.</param>
		/// <param name="index">Index of collection item.</param>
		/// <param name="item">Item at index position.</param>
		/// <returns>True - item at index position exists, false - otherwise.</returns>
		public static bool TryGetItemByIndex<TItem>(this Collection<TItem> source, int index, out TItem item) {
			try {
				// Collection<T> throws ArgumentOutOfRangeException for a bad index.
				// IndexOutOfRangeException can come from a wrapped list.
				item = source[index];
			} catch (IndexOutOfRangeException) {
				item = default(TItem);
				return false;
			} catch (ArgumentOutOfRangeException) {
				item = default(TItem);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Duplicates collapse under default equality. A null source throws ArgumentNullException
		/// from the HashSet constructor.
		/// </summary>
		public static HashSet<TItem> ToHashSet<TItem>(this IEnumerable<TItem> source) {
			return new HashSet<TItem>(source);
		}

		#endregion

	} 

}
