using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// The level of the library's own log messages.
	/// </summary>
	public interface IGitLogConfiguration {

		GitLogLevel Level {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
