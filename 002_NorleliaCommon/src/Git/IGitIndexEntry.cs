using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// An entry of the index; conflicts keep one per stage level.
	/// </summary>
	public interface IGitIndexEntry {

		string Path {
			get; // String
		}


		GitMode Mode {
			get;
		}


		GitStageLevel StageLevel {
			get;
		}


		IGitObjectId Id {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
