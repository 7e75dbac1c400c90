/*
 * Read-only object metadata: size as a long and a GitObjectType.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitGitObjectMetadata {

		long Size {
			get; // Int64
		}


		GitObjectType Type {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		System.Type GetType();
		string ToString();
	}
}
