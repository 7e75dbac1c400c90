/*
 * Bridges the schema resource descriptors of a package to the database. Save turns the bytes of
 * each changed, non-deleted resource into localizable values and saves them.
 * RegeneratePackageResourceChecksums hashes each resource and updates its existing checksum rows.
 * Both methods read the bytes through the content provider for the stored package, and both skip a
 * resource whose content comes back null.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	#region Class: PackageDBResourcesStorage

	/// <summary>
	/// Writes the schema resources of a package, read from its content provider, into the database
	/// of the workspace as localizable values, and keeps their checksums.
	/// </summary>
	internal class PackageDBResourcesStorage : PackageResourcesStorage
	{

		#region Fields: Private

		private readonly UserConnection _userConnection;
		/// <summary>
		/// Record id matched against SysPackageId in the checksum update; Save does not use it.
		/// </summary>
		private readonly Guid _packageId;
		private readonly Package _package;
		private readonly IPackageContentProvider _contentProvider;
		private readonly IPackageResourceSerializer _serializer;

		#endregion

		#region Constructors: Public

		public PackageDBResourcesStorage(UserConnection userConnection, Guid packageId, Package package,
				IPackageContentProvider contentProvider, IPackageResourceSerializer serializer) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(package, "package");
			ValidateUtilities.CheckArgumentNull(contentProvider, "contentProvider");
			ValidateUtilities.CheckArgumentNull(serializer, "serializer");
			_userConnection = userConnection;
			_packageId = packageId;
			_package = package;
			_contentProvider = contentProvider;
			_serializer = serializer;
		}

		#endregion

		#region Methods: Private

		private byte[] GetResource(SchemaResourceDescriptor resource) {
			return _contentProvider.GetSchemaResource(_package, resource.Name, resource.CultureName, resource.ManagerName);
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Computes the checksum of each schema resource of the package and writes it for the package,
		/// the schema and the culture.
		/// </summary>
		internal void RegeneratePackageResourceChecksums(IHashProvider hashProvider) {
			foreach (SchemaResourceDescriptor resource in _package.SchemaResources) {
				byte[] content = GetResource(resource);
				if (content == null) {
					continue;
				}
				// The checksum is stored on the descriptor as well as in the row below, so later
				// readers of the descriptor see the new value.
				resource.Checksum = hashProvider.GetMD5HashByByteArray(content);
				Guid schemaId = WorkspaceUtilities.GetSchemaIdByUId(resource.BaseSchemaId, _userConnection);
				// A null culture name is compared as an empty string so the parameter is never
				// null. The subquery lets the update match rows by culture name without a separate
				// lookup.
				var cultureSelect = (Select)new Select(_userConnection)
					.Column("Id")
					.From("SysCulture")
					.Where("Name").IsEqual(Column.Parameter(resource.CultureName ?? string.Empty));
				// Only existing checksum rows are updated, and their IsChanged flag is cleared; a
				// resource with no row gets none here. Exceptions are not caught, so one failing
				// resource stops the whole loop.
				new Update(_userConnection, "SysPackageResourceChecksum")
					.Set("Checksum", Column.Parameter(resource.Checksum))
					.Set("IsChanged", Column.Parameter(false))
					.Where("SysPackageId").IsEqual(Column.Parameter(_packageId))
					.And("SysSchemaId").IsEqual(Column.Parameter(schemaId))
					.And("SysCultureId").In(cultureSelect)
					.Execute();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Saves the localizable values of the changed schema resources.
		/// </summary>
		public override void Save() {
			foreach (SchemaResourceDescriptor resource in _package.SchemaResources) {
				if (!resource.IsChanged || resource.IsDeleted) {
					continue;
				}
				// Each resource is guarded on its own: an exception is handed to
				// HandleItemOperationException and the loop goes on to the next resource.
				try {
					byte[] content = GetResource(resource);
					if (content == null) {
						continue;
					}
					foreach (SysLocalizableValue localizableValue in
							_serializer.Deserialize(new MemoryStream(content), resource.CultureName)) {
						localizableValue.Save(false);
					}
				} catch (Exception exception) {
					HandleItemOperationException(resource, exception);
				}
			}
		}

		#endregion

	}

	#endregion
}
