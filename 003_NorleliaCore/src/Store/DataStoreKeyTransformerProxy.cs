/*
 * Wraps an IDataStore so that reads, writes and removals use the caller's key with KeyPrefix
 * prepended. Key enumeration returns only prefixed keys, with the prefix stripped. DataStore must
 * be assigned before any access.
 */
namespace Norlelia.Core.Store
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	public class DataStoreKeyTransformerProxy : IDataStoreProxy
	{
		public DataStoreKeyTransformerProxy(string keyPrefix)
		{
			if (string.IsNullOrEmpty(keyPrefix)) {
				throw new ArgumentNullOrEmptyException("keyPrefix");
			}
			KeyPrefix = keyPrefix;
		}

		public object this[string key] {
			get {
				key = TransformKey(key);
				return DataStore[key];
			}
			set {
				key = TransformKey(key);
				DataStore[key] = value;
			}
		}

		public IDataStore DataStore {
			get;
			set;
		}

		public string KeyPrefix {
			get;
			private set;
		}

		/// <summary>
		/// Lazily filters the underlying keys. With prefix "a:", the stored key "a:x" yields "x"
		/// and "b:x" is skipped.
		/// </summary>
		public IEnumerable<string> Keys {
			get {
				foreach (var item in DataStore.Keys) {
					if (item.StartsWith(KeyPrefix)) {
						yield return item.Substring(KeyPrefix.Length);
					}
				}
			}
		}

		/// <summary>
		/// Derived proxies can map keys differently, but Keys still filters and strips by
		/// KeyPrefix.
		/// </summary>
		protected virtual string TransformKey(string key) {
			return KeyPrefix + key;
		}

		public void Remove(string key) {
			key = TransformKey(key);
			DataStore.Remove(key);
		}

		public virtual void Initialize(IDictionary<string, string> parameters) { }

	}

}
