/*
 * Holds the element name, the package name and optionally the storage object type of one package
 * element as a serializable value object. Every property stays settable after construction.
 */
namespace Norlelia.Core.Packages
{
	using System;

	#region Class: PackageElementInfo

	/// <summary>
	/// Names an element of a package (for locking it in source control).
	/// </summary>
	[Serializable]
	public class PackageElementInfo
	{

		#region Constructors: Public

		/// <summary>
		/// Leaves both names null and Type at the default value of PackageStorageObjectType.
		/// </summary>
		public PackageElementInfo() {
		}

		public PackageElementInfo(string elementName, string packageName) {
			ElementName = elementName;
			PackageName = packageName;
		}

		public PackageElementInfo(string elementName, string packageName, PackageStorageObjectType type)
				: this(elementName, packageName) {
			Type = type;
		}

		#endregion

		#region Properties: Public

		public string ElementName { get; set; }

		public string PackageName { get; set; }

		public PackageStorageObjectType Type { get; set; }

		#endregion

	}

	#endregion
}
