/*
 * Reads one named resource of a workspace as bytes. Fetch tries the general resources first, and
 * only if they have nothing does it ask the workspace resource storage for the manager named in
 * the constructor. Image and NorleliaImage results are converted to byte arrays, and anything else
 * is cast to byte[]. Empty names, a missing resource and any exception during the lookup all give
 * null instead of an error.
 */
using System.Drawing;

namespace Norlelia.UI.WebControls.ResourceHandlers
{
#region Using

using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Configuration;

#endregion

#region Class: SchemaResourceByManagerName

/// <summary>
/// Процессор ресурса для вычитки схемы по имени менеджера и имении ресурса.
/// </summary>
internal class SchemaResourceByManagerNameWithResourceName : WorkspaceLevelResource
{
	#region Fields: Private

	private readonly string _resourceName;
	private readonly string _resourceManagerName;

	#endregion

	#region Constructors: Public

	public SchemaResourceByManagerNameWithResourceName(SysWorkspace workspace, string resourceManagerName, string resourceName)
				: base(workspace) {
		// Only the manager name is required; an empty resource name is accepted but makes Fetch
		// return null.
		if (string.IsNullOrEmpty(resourceManagerName)) {
			throw new ArgumentNullOrEmptyException("resourceManagerName");
		}
		_resourceManagerName = resourceManagerName;
		_resourceName = resourceName;
	}

	#endregion

	#region Methods: Public

	public override byte[] Fetch() {
		if (string.IsNullOrEmpty(_resourceManagerName) || string.IsNullOrEmpty(_resourceName)) {
			return null;
		}
		try {
			var resourceFromGeneralResources = BaseResourceFetcher.GetResourceFromGeneralResources(_resourceManagerName, _resourceName);
			if (resourceFromGeneralResources != null) {
				return resourceFromGeneralResources;
			}
			var manager = Workspace.ResourceStorage.GetManager(_resourceManagerName);
			var resource = manager.GetObject(_resourceName);
			if (resource == null) {
				return null;
			}
			if (resource is Image) {
				return ((Image)resource).ToByteArray();
			}
			if (resource is NorleliaImage) {
				return ((NorleliaImage)resource).ToByteArray();
			}
			// Any other non-null object must already be a byte array; a failed cast is caught
			// below and gives null.
			return (byte[])resource;
		} catch {
			return null;
		}
	}

	public override string GetResourceUniqueIdentity() {
		// Example: manager "Images" and resource "Logo" give the identity "ImagesLogo".
		return _resourceManagerName + _resourceName;
	}

	#endregion
}

#endregion

}
