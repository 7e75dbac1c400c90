namespace Norlelia.UI.WebControls
{
	using System.Collections.Generic;

	/// <summary>
	/// Предоставляет потокобезопасный контроллер запрещающий параллельное обращение к ресурсам.
	/// </summary>
	internal static class ConcurrentResourcesLocker
	{
		/// <summary>
		/// Возвращает синхронизационный объект по предоставленному ключу.
		/// </summary>
		/// <typeparam name="T">Тип ключа.</typeparam>
		/// <param name="resourceLocks">Словарь типа Ключ-&gt;Синхронизационный объект.</param>
		/// <param name="key">Ключ с которым ассоциирован синхронизационный объект.</param>
		/// <returns>Возвращает синхронизационный объект по предоставленному ключу. В случае, если ассоциированного
		/// объекта на момент вызова метода нет, то возвращается новый.</returns>
		internal static object GetLockForResource<T>(IDictionary<T, object> resourceLocks, T key) {
			// Resources that share a key share one lock object, so callers can serialize access
			// per key.
			object looker;
			// Lookup and insertion both happen under a lock on the dictionary itself, so two
			// threads cannot each create a different lock object for one key.
			lock (resourceLocks) {
				if (!resourceLocks.TryGetValue(key, out looker)) {
					// Lock objects are never removed, so the dictionary grows with every distinct
					// key.
					looker = resourceLocks[key] = new object();
				}
			}
			return looker;
		}
	}
}
