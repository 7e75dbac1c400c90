/*
 * Read-only commit view: Sha, full and short message, encoding name, author and committer, parents
 * both as commits and as Sha strings, notes and tree, plus an indexer from a relative path to a
 * tree entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Norlelia.Common.Git {
	public interface IGitCommit {

		string Sha {
				get; // String
		}

		IGitTreeEntry this[string relativePath] {
			get;
		}


		string Message {
			get; // String
		}


		string MessageShort {
			get; // String
		}


		string Encoding {
			get; // String
		}


		IGitSignature Author {
			get;
		}


		IGitSignature Committer {
			get;
		}


		IReadOnlyCollection<IGitCommit> Parents {
			get;
		}


		IReadOnlyCollection<string> ParentShas {
			get; // System.Collections.Generic.IReadOnlyCollection`1[System.String]
		}


		IEnumerable<IGitNote> Notes {
			get;
		}


		IGitTree Tree {
			get;
		}

	}
}
