/*
 * Holds the shared system user connection for the core schema tests. Each instance adds a new
 * package in the current workspace holding a source code schema row; the constructor creates them
 * and Dispose removes them along with their localizable values. The German culture row is inserted
 * only if no row with its fixed id exists, and it is never removed, so later tests find it. Tests
 * pass SchemaId and PackageId to write resources and the fixed culture id to write translations.
 */
namespace Norlelia.Tests.CoreSchemas
{
	using System;
	using System.Globalization;
	using Norlelia.Core;
	using Norlelia.Core.Culture;
	using Norlelia.Core.DB;
	using Norlelia.Core.ResourceProviders;

	/// <summary>
	/// The system user connection of the tests' start (<see cref="TestApp"/>), and a schema with its package in the
	/// database for the resource tests (removed on dispose).
	/// </summary>
	internal sealed class CoreSchemasApp : IDisposable
	{
		internal const string WorkspaceName = "Default";
		/// <summary>
		/// Name of the xUnit collection. Test classes in it run one after another because they
		/// share the connection and its data.
		/// </summary>
		internal const string DatabaseCollection = "Core schemas database";
		internal static readonly Guid GermanCultureId = new Guid("3f1a5c2e-7d4b-4e0a-9b61-2c8f0d5e7a13");

		internal static UserConnection UserConnection => TestApp.UserConnection;

		/// <summary>
		/// Writer of schema resources (SysLocalizableValue) of the program.
		/// </summary>
		internal static ConfigurationResourceDBWriter CreateResourceDBWriter() {
			// The writer takes its cultures, queries and current user from the same system
			// connection.
			UserConnection userConnection = UserConnection;
			return new ConfigurationResourceDBWriter(new AppCultureProvider(userConnection),
				new QueryExecutor(userConnection), new Norlelia.Core.Translation.CurrentUserInfo(userConnection));
		}

		internal CoreSchemasApp(string schemaName) {
			SchemaName = schemaName;
			UserConnection userConnection = UserConnection;
			var cultureExists = new Select(userConnection).Column(Func.Count(Column.Asterisk())).From("SysCulture")
				.Where("Id").IsEqual(Column.Parameter(GermanCultureId)) as Select;
			if (cultureExists.ExecuteScalar<int>() == 0) {
				new Insert(userConnection).Into("SysCulture")
					.Set("Id", Column.Parameter(GermanCultureId))
					.Set("Name", Column.Parameter("de-DE"))
					.Set("Active", Column.Parameter(true))
					.Execute();
			}
			new Insert(userConnection).Into("SysPackage")
				.Set("Id", Column.Parameter(PackageId))
				.Set("UId", Column.Parameter(Guid.NewGuid()))
				.Set("Name", Column.Parameter(schemaName + "Package"))
				.Set("SysWorkspaceId", Column.Parameter(userConnection.AppConnection.WorkspaceId))
				.Execute();
			new Insert(userConnection).Into("SysSchema")
				.Set("Id", Column.Parameter(SchemaId))
				.Set("UId", Column.Parameter(Guid.NewGuid()))
				.Set("Name", Column.Parameter(schemaName))
				.Set("ManagerName", Column.Parameter("SourceCodeSchemaManager"))
				.Set("SysPackageId", Column.Parameter(PackageId))
				.Set("ExtendParent", Column.Parameter(false))
				.Execute();
		}

		internal string SchemaName { get; }

		internal Guid SchemaId { get; } = Guid.NewGuid();

		internal Guid PackageId { get; } = Guid.NewGuid();

		internal static CultureInfo German => CultureInfo.GetCultureInfo("de-DE");

		/// <summary>
		/// Localizable values go first and the package last, the reverse of creation, since each
		/// row refers to the next through SysSchemaId or SysPackageId.
		/// </summary>
		public void Dispose() {
			UserConnection userConnection = UserConnection;
			(new Delete(userConnection).From("SysLocalizableValue")
				.Where("SysSchemaId").IsEqual(Column.Parameter(SchemaId)) as Delete).Execute();
			(new Delete(userConnection).From("SysSchema").Where("Id").IsEqual(Column.Parameter(SchemaId)) as Delete)
				.Execute();
			(new Delete(userConnection).From("SysPackage").Where("Id").IsEqual(Column.Parameter(PackageId)) as Delete)
				.Execute();
		}
	}
}
