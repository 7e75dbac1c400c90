/*
 * Marks package content as changed in the database by running parameterized UPDATE statements
 * through an injected query executor. One method sets IsChanged on a package row in SysPackage.
 * The other sets IsChanged on a resource checksum row in SysPackageResourceChecksum, found by
 * package, schema and culture. Each call builds its query, initializes the parameters and executes
 * it at once.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	#endregion

	/// <summary>
	/// Changes storage status of packageContenet.
	/// </summary>
	internal class PackageContentChanger: IPackageContentChanger
	{
		
		#region Fields: Private

		private readonly IQueryExecutor _queryExecutor;

		#endregion

		#region Constructors : Public

		public PackageContentChanger(IQueryExecutor queryExecutor) {
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			_queryExecutor = queryExecutor;
		}

		#endregion

		#region Methods : Public

		public void SetPackageIsChangedById(Guid packageId) {
			// The id is checked before any query is built, so a rejected argument causes no
			// database work.
			ValidateUtilities.CheckArgumentEmpty(packageId, "packageId");
			var update = new Update("SysPackage")
				.Set("IsChanged", Column.Parameter(true))
				.Where("Id").IsEqual(Column.Parameter(packageId)) as Update;
			// Parameters are initialized only after the WHERE clause is complete, just before
			// execution.
			update.InitializeParameters();
			_queryExecutor.Execute(update);
		}

		public void SetPackageResourceChecksumChanged(Guid packageId, Guid schemaId,
				Guid cultureId) {
			ValidateUtilities.CheckArgumentEmpty(packageId, "packageId");
			ValidateUtilities.CheckArgumentEmpty(cultureId, "cultureId");
			ValidateUtilities.CheckArgumentEmpty(schemaId, "schemaId");

			// All three ids must match, so only the rows for that one package, schema and culture
			// combination are flagged.
			var update = new Update("SysPackageResourceChecksum")
				.Set("IsChanged", Column.Parameter(true))
				.Where("SysPackageId").IsEqual(Column.Parameter(packageId))
				.And("SysSchemaId").IsEqual(Column.Parameter(schemaId))
				.And("SysCultureId").IsEqual(Column.Parameter(cultureId)) as Update;

			update.InitializeParameters();
			_queryExecutor.Execute(update);
		}

		#endregion

	}
}
