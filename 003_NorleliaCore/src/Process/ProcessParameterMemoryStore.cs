/*
 * Keeps two separate maps in memory for each process identifier: parameter descriptions
 * (ProcessParameterInfo) and parameter values, each keyed by parameter path. Every access to the
 * maps happens under the one shared lock. Every lookup goes through GetItems, which adds an empty
 * map for a process it has not seen, so even a read leaves an entry for that process. Values of
 * all supported types go into one object map through SetValue and come back through TryGetValue,
 * which checks the stored type. RemoveParametersInfo and RemoveParameterValues clear descriptions
 * and values independently, so dropping a process takes both calls.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessParameterMemoryStore

	/// <summary>
	/// Store of the parameters of running processes kept in memory.
	/// </summary>
	public class ProcessParameterMemoryStore : IProcessParameterStore
	{

		#region Fields: Private

		/// <summary>
		/// Descriptions, keyed first by process identifier, then by parameter path.
		/// </summary>
		private readonly Dictionary<Guid, Dictionary<string, ProcessParameterInfo>> _parametersInfo =
			new Dictionary<Guid, Dictionary<string, ProcessParameterInfo>>();
		/// <summary>
		/// Values of any supported type, boxed as object and keyed the same way as _parametersInfo.
		/// </summary>
		private readonly Dictionary<Guid, Dictionary<string, object>> _values =
			new Dictionary<Guid, Dictionary<string, object>>();
		/// <summary>
		/// Guards both maps; GetItems does not lock, so each caller must hold this lock.
		/// </summary>
		private readonly object _lock = new object();

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns the inner map of processUId and adds an empty one when it is missing; callers
		/// must hold _lock because this can write to store.
		/// </summary>
		private static Dictionary<string, TValue> GetItems<TValue>(Dictionary<Guid, Dictionary<string, TValue>> store,
				Guid processUId) {
			if (!store.TryGetValue(processUId, out Dictionary<string, TValue> items)) {
				items = new Dictionary<string, TValue>();
				store[processUId] = items;
			}
			return items;
		}

		private void SetValue(Guid processUId, string parameterPath, object value) {
			lock (_lock) {
				GetItems(_values, processUId)[parameterPath] = value;
			}
		}

		private bool TryGetValue<TValue>(Guid processUId, string parameterPath, out TValue value) {
			lock (_lock) {
				// The type test makes a read fail when the stored value has another type: for an
				// int stored at a path, the Guid overload returns false and Guid.Empty rather than
				// converting it.
				if (GetItems(_values, processUId).TryGetValue(parameterPath, out object item) && item is TValue typed) {
					value = typed;
					return true;
				}
			}
			// Reached both for a missing path and for a type mismatch, so false does not tell the
			// two apart.
			value = default(TValue);
			return false;
		}

		#endregion

		#region Methods: Public

		public HashSet<string> GetParameterInfoPathes(Guid processUId) {
			lock (_lock) {
				// Returns a copy of the keys, so the caller can iterate it after the lock is
				// released while other threads change the store.
				return new HashSet<string>(GetItems(_parametersInfo, processUId).Keys);
			}
		}

		public ProcessParameterInfo FindParameterInfo(Guid processUId, string parameterPath) {
			lock (_lock) {
				return GetItems(_parametersInfo, processUId).TryGetValue(parameterPath, out ProcessParameterInfo info)
					? info
					: null;
			}
		}

		/// <summary>
		/// Unlike FindParameterInfo, a missing description throws ItemNotFoundException carrying
		/// the path.
		/// </summary>
		public ProcessParameterInfo GetParameterInfo(Guid processUId, string parameterPath) {
			ProcessParameterInfo info = FindParameterInfo(processUId, parameterPath);
			if (info == null) {
				throw new ItemNotFoundException(parameterPath);
			}
			return info;
		}

		public void SaveParametersInfo(Guid processUId, IDictionary<string, ProcessParameterInfo> pathParametersInfo) {
			// Each pair is saved under its own lock, so another thread can see the set half saved;
			// a path that is already present is overwritten.
			foreach (KeyValuePair<string, ProcessParameterInfo> pair in pathParametersInfo) {
				SaveParameterInfo(processUId, pair.Key, pair.Value);
			}
		}

		public void SaveParameterInfo(Guid processUId, string parameterPath, ProcessParameterInfo parameterInfo) {
			lock (_lock) {
				GetItems(_parametersInfo, processUId)[parameterPath] = parameterInfo;
			}
		}

		public void RemoveParametersInfo(Guid processUId) {
			lock (_lock) {
				// Removes only the descriptions; the values of the process stay until
				// RemoveParameterValues is called.
				_parametersInfo.Remove(processUId);
			}
		}

		public Dictionary<string, ProcessParameterInfo> GetParametersMapInfo(Guid processUId) {
			lock (_lock) {
				// A shallow copy: the map is new, but its ProcessParameterInfo objects are shared
				// with the store.
				return new Dictionary<string, ProcessParameterInfo>(GetItems(_parametersInfo, processUId));
			}
		}

		public HashSet<string> GetProcessParameterPathes(Guid processUId) {
			lock (_lock) {
				// Lists the paths that hold values, not the ones that hold descriptions;
				// GetParameterInfoPathes gives those.
				return new HashSet<string>(GetItems(_values, processUId).Keys);
			}
		}

		public void SetParameterValue(Guid processUId, string parameterPath, string value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, Guid value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, int value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, decimal value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, double value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, Enum value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, DateTime value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, bool value) {
			SetValue(processUId, parameterPath, value);
		}

		public void SetParameterValue(Guid processUId, string parameterPath, LocalizableString value) {
			SetValue(processUId, parameterPath, value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out string value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out Guid value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out int value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out decimal value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out double value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out Enum value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out DateTime value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out bool value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public bool TryGetParameterValue(Guid processUId, string parameterPath, out LocalizableString value) {
			return TryGetValue(processUId, parameterPath, out value);
		}

		public void RemoveParameterValues(Guid processUId) {
			lock (_lock) {
				_values.Remove(processUId);
			}
		}

		/// <summary>
		/// Returns null both for a missing path and for a stored null; ContainsParameterPath tells
		/// the two apart.
		/// </summary>
		public object FindParameterValue(Guid processUId, string parameterPath) {
			lock (_lock) {
				return GetItems(_values, processUId).TryGetValue(parameterPath, out object value) ? value : null;
			}
		}

		public object GetParameterValue(Guid processUId, string parameterPath) {
			lock (_lock) {
				if (GetItems(_values, processUId).TryGetValue(parameterPath, out object value)) {
					return value;
				}
			}
			// Thrown outside the lock, and only when the path has no entry; a stored null is
			// returned as is.
			throw new ItemNotFoundException(parameterPath);
		}

		public bool ContainsParameterPath(Guid processUId, string parameterPath) {
			lock (_lock) {
				return GetItems(_values, processUId).ContainsKey(parameterPath);
			}
		}

		#endregion

	}

	#endregion

}
