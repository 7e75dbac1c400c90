/*
 * Object shape with Id, Sha, a missing flag and Equals against another IGitGitObject;
 * IGitDirectReference.Target returns it.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitGitObject {

		IGitObjectId Id {
			get;
		}


		bool IsMissing {
			get; // Boolean
		}


		string Sha {
			get; // String
		}

		bool Equals(object obj);
		bool Equals(IGitGitObject other);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
