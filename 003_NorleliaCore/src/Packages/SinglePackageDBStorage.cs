/*
 * Narrows the database package storage to the one package given by UId. Each of the three base
 * load queries gets an extra SysPackage.UId condition, only modified packages have their
 * dependencies saved, and package hierarchy deletion and update do nothing. Parent schemas are
 * resolved with a single query over the parent UIds collected from the child map.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;

	public class SinglePackageDBStorage : PackageDBStorage
	{

		#region Fields: Private

		private readonly Guid _packageUId;

		#endregion

		#region Constructors: Public

		public SinglePackageDBStorage(AppConnection appConnection, Guid workspaceId, Guid packageUId)
			: base(appConnection, workspaceId) {
			// An empty UId is rejected up front because it drives every load filter and the lookup
			// in AddPackages.
			if (packageUId.IsEmpty()) {
				throw new ArgumentNullOrEmptyException("packageUId");
			}
			_packageUId = packageUId;
		}

		#endregion

		#region Methods: Protected

		protected override void AddLoadPackagesSchemasExtraFilters(Select select) {
			// The same condition appears in all three load filters, so schemas, data and
			// assemblies are all limited to this package; the UId is passed as a query parameter
			// rather than inlined.
			select.And("SysPackage", "UId").IsEqual(Column.Parameter(_packageUId));
		}

		protected override void AddLoadPackagesDataExtraFilters(Select select) {
			select.And("SysPackage", "UId").IsEqual(Column.Parameter(_packageUId));
		}

		protected override void AddLoadPackagesAssembliesExtraFilters(Select select) {
			select.And("SysPackage", "UId").IsEqual(Column.Parameter(_packageUId));
		}

		protected override void SaveDependencies() {
			// Unmodified packages are skipped, so their SQL script dependencies, schema parents
			// and data-to-schema links are not rewritten.
			foreach (Package package in Packages) {
				if (package.IsModified) {
					SaveSqlScriptsDependencies(package);
					SaveSchemasParent(package);
					LinkSchemasDataToSchemas(package);
				}
			}
		}

		protected override void DeleteDependencies() {
			ClearPackagesSchemasParent();
			DeleteSqlScriptDependencies();
			ClearPackagesSchemasDataToSchemasLinks();
		}

		protected override void DeletePackageHierarchy() {
		}

		protected override void UpdatePackageHierarchy(DBExecutor db) {
		}

		protected override void AddPackages(IEnumerable<Package> packages) {
			// Only the incoming package whose UId matches is added; the others are ignored.
			Package package = packages.Find(item => item.UId == _packageUId);
			Add(package, true);
		}

		internal override void SpecifyParentSchemas(IEnumerable<Package> source,
				IDictionary<SchemaDescriptor, Guid> childSchemaInfos) {
			// The dictionary values are the parent schema UIds; ToList materialises them once so
			// the IN clause gets a fixed parameter list.
			IEnumerable<QueryParameter> schemasUIds =
				childSchemaInfos.Select(schema => new QueryParameter(schema.Value)).ToList();
			Select select = CreateSchemasSelect();
			select.And("SysSchema", "UId").In(schemasUIds);
			select.ExecuteReader(dataReader => {
				SchemaDescriptor schema = CreateSchemaDescriptor(dataReader);
				// Each returned schema is checked against every child entry, so a parent shared by
				// several children is set on all of them; a child whose parent row is not returned
				// keeps its Parent unchanged.
				foreach (KeyValuePair<SchemaDescriptor, Guid> childSchemaInfo in childSchemaInfos) {
					if (childSchemaInfo.Value == schema.UId) {
						childSchemaInfo.Key.Parent = schema;
					}
				}
			});
		}

		#endregion

	}
}
