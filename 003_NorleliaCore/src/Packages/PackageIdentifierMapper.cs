namespace Norlelia.Core.Packages
{
	using System;
	using System.Data;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: PackageIdentifierMapper

	/// <summary>
	/// Finds the record identifier of a package of a workspace by the package UId.
	/// </summary>
	internal class PackageIdentifierMapper : IPackageIdentifierMapper
	{

		#region Fields: Private

		private readonly IQueryExecutor _queryExecutor;

		#endregion

		#region Constructors: Public

		public PackageIdentifierMapper(IQueryExecutor queryExecutor) {
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			_queryExecutor = queryExecutor;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Record identifier of the package; empty when the workspace has no such package.
		/// </summary>
		public Guid GetIdByUId(Guid uid, Guid workspaceId) {
			var select = (Select)new Select()
				.Column("SysPackage", "Id").As("Id")
				.From("SysPackage")
				.Where("SysPackage", "UId").IsEqual(Column.Parameter(uid))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId));
			Guid id = Guid.Empty;
			_queryExecutor.ExecuteReader(select, reader => {
				if (reader.Read()) {
					id = PackageDBStorageUtilities.GetValue<Guid>(reader, "Id");
				}
			});
			return id;
		}

		#endregion

	}

	#endregion
}
