namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	#region Class: EntityEnumerable

	/// <summary>
	/// Entities read by a LINQ entity query, each passed through the projector when there is one.
	/// </summary>
	public class EntityEnumerable<T> : IEnumerable<T>
	{

		#region Fields: Private

		private readonly EntityCollection _entities;
		private readonly Delegate _projector;

		#endregion

		#region Constructors: Public

		public EntityEnumerable(EntityCollection entities, Delegate projector) {
			_entities = entities;
			_projector = projector;
		}

		#endregion

		#region Methods: Public

		public IEnumerator<T> GetEnumerator() {
			foreach (Entity entity in _entities) {
				yield return _projector == null ? (T)(object)entity : (T)_projector.DynamicInvoke(entity);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

	}

	#endregion

}
