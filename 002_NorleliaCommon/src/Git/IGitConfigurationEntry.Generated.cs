/*
 * One configuration value of type T with its key and its level, all read-only.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitConfigurationEntry<T> {

		string Key {
			get; // String
		}


		GitConfigurationLevel Level {
			get;
		}


		T Value {
			get; // `0
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
