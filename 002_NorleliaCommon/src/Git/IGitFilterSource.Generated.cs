/*
 * Source of one filter run: object id, path, root string and a filter mode.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitFilterSource {

		IGitObjectId ObjectId {
			get;
		}


		string Path {
			get; // String
		}


		string Root {
			get; // String
		}


		GitFilterMode SourceMode {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
