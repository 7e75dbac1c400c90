/*
 * After a package save, clears the stored checksums of schemas that failed during that save, using
 * the injected checksum generator. Save runs the base save first because the errors that save
 * collects in ItemErrors decide which checksums are cleared.
 */
using System.Linq;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.DesignMode;

namespace Norlelia.Core.Packages
{
	#region Class: PackageFileDesignModeDBStorage

	internal class PackageFileDesignModeDBStorage : PackageDBStorage
	{

		#region Constructors: Public

		private readonly IChecksumGenerator _checksumGenerator;

		public PackageFileDesignModeDBStorage(AppConnection appConnection,
			PackageInstallUtilities installUtilities, ISchemaContentSaver schemaContentSaver,
			IChecksumGenerator checksumGenerator) : base(appConnection, appConnection.WorkspaceId, installUtilities,
			schemaContentSaver) {
			ValidateUtilities.CheckDependencyNull(checksumGenerator, "checksumGenerator");
			_checksumGenerator = checksumGenerator;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Errors on descriptors that are not schemas are ignored, and each schema UId is turned
		/// into its database id through SchemaUIdToIdMap; the query is lazy and runs inside
		/// ClearChecksums.
		/// </summary>
		private void ClearBrokenSchemasChecksums() {
			var brokenSchemasIds = from error in ItemErrors
				where error.Descriptor is SchemaDescriptor
				select SchemaUIdToIdMap[error.Descriptor.UId];
			_checksumGenerator.ClearChecksums(brokenSchemasIds);
		}

		#endregion

		#region Methods: Public

		public override bool Save(IPackageContentProvider packageContentProvider) {
			var result = base.Save(packageContentProvider);
			// Checksums are cleared whatever the base save returned.
			ClearBrokenSchemasChecksums();
			return result;
		}

		#endregion

	}

	#endregion

}
