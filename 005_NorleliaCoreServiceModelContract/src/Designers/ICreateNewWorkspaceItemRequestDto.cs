namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Create new workspace item request dto.
	/// </summary>
	public interface ICreateNewWorkspaceItemRequestDto
	{
		/// <summary>
		/// Workspace item package unique id.
		/// </summary>
		Guid PackageUid {
			get;
			set;
		}

		/// <summary>
		/// Workspace item localization cultures.
		/// </summary>
		List<string> Cultures {
			// The setter replaces the whole list, so code holding the old reference sees no
			// changes.
			get;
			set;
		}
	}
}
