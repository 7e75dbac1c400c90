namespace Norlelia.Core.Packages
{
	#region Enum: PackageStorageObjectType

	/// <summary>
	/// Types of the objects a package storage holds.
	/// </summary>
	/// <remarks>
	/// Several names stand for one type: the callers name an assembly of a package Assembly,
	/// ReferenceAssembly or PackageAssembly, and its data Data, SchemaData or PackageData.
	/// </remarks>
	public enum PackageStorageObjectType
	{
		Package = 0,
		Schema = 1,
		Assembly = 2,
		ReferenceAssembly = Assembly,
		PackageAssembly = Assembly,
		SqlScript = 3,
		Data = 4,
		SchemaData = Data,
		PackageData = Data,
		SchemaResource = 5,
		CoreResource = 6,
		Resource = 7,
		ScriptFile = 8
	}

	#endregion
}
