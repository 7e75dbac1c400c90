/*
 * A package resource descriptor whose storage object type is always CoreResource.
 */
namespace Norlelia.Core.Packages {
	using System;

	/// <summary>
	/// Core resource descriptor.
	/// </summary>
	[Serializable]
	public class CoreResourceDescriptor : PackageResourceDescriptor {

		public override PackageStorageObjectType Type {
			get {
				return PackageStorageObjectType.CoreResource;
			}
		}
	}
}
