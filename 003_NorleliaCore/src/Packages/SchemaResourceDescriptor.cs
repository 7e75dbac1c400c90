/*
 * Serializable storage descriptor for a schema resource entry, holding the resource manager name
 * and the base schema id; each new instance gets a fresh random UId.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System;

	#endregion

	/// <summary>
	/// Describes the object storing schema resources in teh storage.
	/// </summary>
	[Serializable]
	public class SchemaResourceDescriptor : PackageResourceDescriptor
	{
		#region Properties: Public

		public override PackageStorageObjectType Type => PackageStorageObjectType.SchemaResource;
	
		public string ManagerName { get; set; }
		
		public Guid BaseSchemaId { get; set; }
		#endregion

		#region Constructors: Public

		public SchemaResourceDescriptor() {
			UId = Guid.NewGuid();
		}

		#endregion
	}
}
