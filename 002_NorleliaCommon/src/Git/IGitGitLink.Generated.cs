/*
 * Git link object with id, Sha and missing flag; its members match IGitGitObject, which it does
 * not extend.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitGitLink {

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
