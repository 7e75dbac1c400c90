/*
 * Reference with a canonical name, four kind flags, and its target as both an identifier string
 * and an IGitGitObject; ResolveToDirectReference returns this same interface type, and Equals
 * accepts an IGitReference.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitDirectReference {

		string CanonicalName {
			get; // String
		}


		bool IsLocalBranch {
			get; // Boolean
		}


		bool IsNote {
			get; // Boolean
		}


		bool IsRemoteTrackingBranch {
			get; // Boolean
		}


		bool IsTag {
			get; // Boolean
		}


		string TargetIdentifier {
			get; // String
		}


		IGitGitObject Target {
			get;
		}

		bool Equals(object obj);
		bool Equals(IGitReference other);
		int GetHashCode();
		Type GetType();

		IGitDirectReference ResolveToDirectReference();
		string ToString();
	}
}
