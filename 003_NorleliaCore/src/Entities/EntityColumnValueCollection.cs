namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#region Class: EntityColumnValueCollection

	/// <summary>
	/// Column values of an entity, found by name.
	/// </summary>
	[Serializable]
	public class EntityColumnValueCollection : KeyedCollection<string, EntityColumnValue>
	{

		#region Constructors: Public

		public EntityColumnValueCollection() : base(StringComparer.Ordinal) {
		}

		#endregion

		#region Methods: Protected

		protected override string GetKeyForItem(EntityColumnValue item) {
			return item.Name;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the value with the given name, or null.
		/// </summary>
		public EntityColumnValue FindByName(string name) {
			if (name == null || Dictionary == null) {
				return null;
			}
			EntityColumnValue result;
			return Dictionary.TryGetValue(name, out result) ? result : null;
		}

		/// <summary>
		/// Returns the value with the given name.
		/// </summary>
		/// <exception cref="ItemNotFoundException">No value has that name.</exception>
		public EntityColumnValue GetByName(string name) {
			EntityColumnValue result = FindByName(name);
			if (result == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"EntityColumnValueCollection.Exception.ItemByNameNotFound"), name);
			}
			return result;
		}

		#endregion

	}

	#endregion

}
