/*
 * Filtering options that hold only a HintPath string, taken by the IGitBlob content readers.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitFilteringOptions {

		string HintPath {
			get;
		}
		Type GetType();
	}
}
