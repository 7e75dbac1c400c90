/*
 * Stores named values in a dictionary whose keys ignore case, and saves and restores them through
 * ISerializable with one SerializationInfo entry per key.
 */
namespace Norlelia.Common
{

	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[Serializable]
	public sealed class KeyValueCollection : ISerializable
	{

		#region Fields: Private

		private readonly Dictionary<string, object> _dictionary = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

		#endregion

		#region Constructors

		/// <summary>
		/// Rebuilds the dictionary from every entry that GetObjectData wrote; the keys were unique
		/// when saved.
		/// </summary>
		internal KeyValueCollection(SerializationInfo info, StreamingContext context) {
			var entries = info.GetEnumerator();
			while(entries.MoveNext()){
				var item = entries.Current;
				_dictionary.Add(item.Name, item.Value);
			}
		}

		public KeyValueCollection() {
		}

		public KeyValueCollection(Dictionary<string, object> dictionary) {
			_dictionary = new Dictionary<string, object>(dictionary, StringComparer.InvariantCultureIgnoreCase);
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// A missing key reads as null, exactly like a stored null. Assigning to an existing key in
		/// any letter case replaces its value.
		/// </summary>
		public object this[string key] {
			get {
				if (_dictionary.ContainsKey(key)) {
					return _dictionary[key];
				}
				return null;
			}
			set {
				_dictionary[key] = value;
			}
		}

		public int Count {
			get {
				return _dictionary.Count;
			}
		}

		#endregion

		#region Methods: Public
		
		/// <summary>
		/// Goes through the indexer, so a duplicate key overwrites the old value instead of
		/// throwing.
		/// </summary>
		public void Add(string key, object value) {
			this[key] = value;
		}
		
		#endregion

		#region ISerializable Members

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			foreach (var key in _dictionary.Keys) {
				info.AddValue(key, _dictionary[key]);
			}
		}

		#endregion
	}


}
