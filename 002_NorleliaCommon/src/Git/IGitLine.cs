using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// One line of a patch, with its number in the file.
	/// </summary>
	public interface IGitLine {

		int LineNumber {
			get; // Int32
		}


		string Content {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
