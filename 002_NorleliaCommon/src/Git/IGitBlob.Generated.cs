/*
 * Read access to one blob: identity by Id and Sha, a long Size, binary and missing flags, and
 * content as a Stream, optionally filtered, or as text, optionally filtered, decoded with a given
 * Encoding, or both.
 */
using System;
using System.Text;
using System.IO;

namespace Norlelia.Common.Git {
	public interface IGitBlob {

		IGitObjectId Id {
			get;
		}


		bool IsBinary {
			get; // Boolean
		}


		bool IsMissing {
			get; // Boolean
		}


		string Sha {
			get; // String
		}


		long Size {
			get; // Int64
		}

		bool Equals(object obj);

		Stream GetContentStream();

		Stream GetContentStream(IGitFilteringOptions filteringOptions);

		string GetContentText();

		string GetContentText(Encoding encoding);
		string GetContentText(IGitFilteringOptions filteringOptions);

		string GetContentText(IGitFilteringOptions filteringOptions, Encoding encoding);
		int GetHashCode();
		Type GetType();
		string ToString();
		bool Equals(IGitGitObject other);
	}
}
