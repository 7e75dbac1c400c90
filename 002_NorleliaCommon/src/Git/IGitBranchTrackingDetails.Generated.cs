using System;

namespace Norlelia.Common.Git {
	public interface IGitBranchTrackingDetails {

		/// <summary>
		/// Nullable, so an unknown count reads as null rather than zero.
		/// </summary>
		int? AheadBy {
			get; // System.Nullable`1[[System.Int32, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]
		}


		int? BehindBy {
			get; // System.Nullable`1[[System.Int32, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]
		}


		IGitCommit CommonAncestor {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
