/*
 * The constructor inserts two new SysPackage rows in the current workspace, at positions 1 and 2.
 * Dispose removes every SysSchema row of those packages, then the packages, and clears the shared
 * value list manager. The manager comes from the shared UserConnection and is cleared before each
 * use, so its items are read again from the database. Save creates, assigns a package to and saves
 * a schema in one step, asserting success.
 */
namespace Norlelia.Tests.CoreSchemaManager
{
	using System;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Tests.CoreSchemas;
	using Xunit;

	/// <summary>
	/// Schema managers over the table SysSchema of the workspace: a schema saved by a manager is read back from its
	/// meta data, packages that stand later in the workspace replace the schema of earlier ones, and unknown schemas
	/// are not found. In the collection of the core schema tests, which share the system user connection.
	/// </summary>
	[Collection(CoreSchemasApp.DatabaseCollection)]
	public class SchemaManagerTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own two packages.
		/// </summary>
		private readonly Guid _firstPackageId = Guid.NewGuid();
		private readonly Guid _firstPackageUId = Guid.NewGuid();
		private readonly Guid _secondPackageId = Guid.NewGuid();
		private readonly Guid _secondPackageUId = Guid.NewGuid();

		public SchemaManagerTests() {
			InsertPackage(_firstPackageId, _firstPackageUId, 1);
			InsertPackage(_secondPackageId, _secondPackageUId, 2);
		}

		private static UserConnection UserConnection => CoreSchemasApp.UserConnection;

		/// <summary>
		/// Position orders the packages in the workspace. The package with the higher position is
		/// the later one, whose schema wins.
		/// </summary>
		private void InsertPackage(Guid id, Guid uid, int position) {
			new Insert(UserConnection).Into("SysPackage")
				.Set("Id", Column.Parameter(id))
				.Set("UId", Column.Parameter(uid))
				.Set("Name", Column.Parameter("TstPackage" + position))
				.Set("Position", Column.Parameter(position))
				.Set("SysWorkspaceId", Column.Parameter(UserConnection.AppConnection.WorkspaceId))
				.Execute();
		}

		/// <summary>
		/// The program's value list schema manager, its items to be read anew from the database.
		/// </summary>
		private static ValueListSchemaManager CreateManager() {
			ValueListSchemaManager manager = UserConnection.ValueListSchemaManager;
			manager.Clear();
			return manager;
		}

		/// <summary>
		/// The cast exposes the package UId and the schema instance so both can be set before
		/// SaveSchema, which must return true.
		/// </summary>
		private static void Save(ValueListSchemaManager manager, Guid uid, string name, Guid packageUId,
				bool autoValues) {
			var item = (ISchemaManagerItem<ValueListSchema>)manager.CreateSchema(name, null, UserConnection, uid, true);
			item.PackageUId = packageUId;
			item.Instance.AutoValues = autoValues;
			Assert.True(manager.SaveSchema(item, UserConnection, true, false));
		}

		/// <summary>
		/// SysSchema rows point to the packages through SysPackageId, so they are deleted first.
		/// </summary>
		public void Dispose() {
			(new Delete(UserConnection).From("SysSchema").Where("SysPackageId").In(Column.Parameter(_firstPackageId),
				Column.Parameter(_secondPackageId)) as Delete).Execute();
			(new Delete(UserConnection).From("SysPackage").Where("Id").In(Column.Parameter(_firstPackageId),
				Column.Parameter(_secondPackageId)) as Delete).Execute();
			// Clearing drops the items the tests loaded, so later tests on the shared connection
			// start from the database.
			UserConnection.ValueListSchemaManager.Clear();
		}

		[Fact]
		public void SavedSchemaIsReadBackFromItsMetaData() {
			Guid uid = Guid.NewGuid();
			Save(CreateManager(), uid, "TstColors", _firstPackageUId, false);

			ValueListSchemaManager manager = CreateManager();
			ValueListSchema schema = manager.GetInstanceByName("TstColors");

			Assert.Equal(uid, schema.UId);
			Assert.False(schema.AutoValues);
			Assert.Equal(_firstPackageUId, manager.GetItemByUId(uid).PackageUId);
			Assert.NotEqual(Guid.Empty, manager.GetItemIdByUId(uid));
		}

		[Fact]
		public void SchemaOfLaterPackageReplacesEarlierOne() {
			Guid uid = Guid.NewGuid();
			ValueListSchemaManager writer = CreateManager();
			Save(writer, uid, "TstSizes", _secondPackageUId, true);
			// The same UId is saved in both packages, the second package first. Reading back then
			// yields two items. The one from the second package has AutoValues true, and the first
			// package's copy can still be read by its package UId.
			Save(writer, uid, "TstSizes", _firstPackageUId, false);

			ValueListSchemaManager manager = CreateManager();

			Assert.Equal(2, manager.AllItems.Count(item => item.UId == uid));
			Assert.Equal(_secondPackageUId, manager.GetItemByUId(uid).PackageUId);
			Assert.True(manager.GetInstanceByUId(uid).AutoValues);
			Assert.False(manager.FindInstanceFromMetaDataByPackageUId(uid, _firstPackageUId, UserConnection).AutoValues);
		}

		[Fact]
		public void UnknownSchemaIsNotFound() {
			ValueListSchemaManager manager = CreateManager();
			Guid uid = Guid.NewGuid();

			Assert.Null(manager.FindInstanceByUId(uid));
			Assert.Throws<ItemNotFoundException>(() => manager.GetInstanceByUId(uid));
			// Reading straight from meta data also throws for the unknown UId, just as the cached
			// lookup does.
			Assert.Throws<ItemNotFoundException>(() => manager.GetInstanceFromMetaData(uid));
		}

		[Fact]
		public void RemovedSchemaLeavesDatabaseAndManager() {
			Guid uid = Guid.NewGuid();
			ValueListSchemaManager manager = CreateManager();
			Save(manager, uid, "TstShapes", _firstPackageUId, true);

			manager.RemoveItemByUId(uid, UserConnection);

			Assert.Null(manager.FindItemByUId(uid));
			Assert.Null(CreateManager().FindItemByUId(uid));
		}
	}
}
