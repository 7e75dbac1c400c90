/*
 * Checks packages before and after they are stored: the content of a package's schema data,
 * schemas and SQL scripts; whether a source storage can be applied to a target storage; and
 * whether a dependency between two packages can be added or dropped. Every check reports problems
 * only by raising ItemValidationCheckFail through OnItemValidationCheckFail and returns a bool.
 * The public overloads that take a message collection subscribe a handler that copies each event's
 * message into that collection and unsubscribe it in a finally block. The queries are limited to
 * the connection's workspace. Lookup results and loaded reference data are kept in instance fields
 * that the schema-data checks clear and refill.
 */
namespace Norlelia.Core.Packages
{
	#region Using Driectives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using Norlelia.Common;
	using Norlelia.Common.IO;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages.Exceptions;
	using Norlelia.Core.Process.Configuration;
	using Norlelia.IO;

	#endregion

	/// <summary>
	/// Validator of <see cref="Package"/> and <see cref="PackageStorage"/> items.
	/// </summary>
	public class PackageValidator : IPackageValidator
	{

		#region Fields

		/// <summary>
		/// Source of the workspace, database engine, executor, entity schema manager and maintainer
		/// that every check uses; the constructor rejects null, so it is never null afterwards.
		/// </summary>
		private readonly UserConnection _userConnection;
		private PackageSchemaDataUtilities _schemaDataUtilities;
		/// <summary>
		/// Record ids already checked within one pass over one lookup column, so an id repeated
		/// across many entities is looked up and reported once; ValidateSchemaDataColumnValue
		/// clears it before returning, and the callers clear it before they start.
		/// </summary>
		private readonly List<Guid> _validatedLookupValues = new List<Guid>();
		/// <summary>
		/// Serialized schema-data texts per reference schema UId, filled by
		/// FindReferenceSchemaData; ValidateSchemaDataReferences clears it before its loop and
		/// after each column, so nothing in it outlives one column.
		/// </summary>
		private readonly Dictionary<Guid, Collection<string>> _schemaDataCache =
			new Dictionary<Guid, Collection<string>>();
		/// <summary>
		/// Backing fields for the lazily built localized message properties below; each stays null
		/// until its property is first read.
		/// </summary>
		private LocalizableString _schemaParentDependencyMessage;
		private LocalizableString _schemaColumnLookupDependencyMessage;
		private LocalizableString _schemaDataParentDependencyMessage;
		private LocalizableString _schemaDataColumnLookupDependencyMessage;
		private LocalizableString _sqlScriptDependencyMessage;
		private LocalizableString _referenceSchemaNotSetMessage;
		private LocalizableString _packageNotFoundMessage;
		private LocalizableString _schemaDataColumnForceUpdateSetMessage;
		private LocalizableString _idColumnIsSchemaDataKeyMessage;

		/// <summary>
		/// Managers whose schemas share one name space: a schema of one of these managers clashes
		/// by name with a schema of the other, which GetCanSchemasHaveSameName uses.
		/// </summary>
		private readonly List<string> _managersInCommonSchemaNamespace =
			new List<string> {
				"SourceCodeSchemaManager",
				"EntitySchemaManager"
			};

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PackageValidator"/>class.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public PackageValidator(UserConnection userConnection) {
			// Fails fast, because every query, schema lookup and property below dereferences the
			// connection.
			if (userConnection == null) {
				throw new ArgumentNullOrEmptyException("userConnection");
			}
			_userConnection = userConnection;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Built on first use and then reused for the lifetime of this validator, so
		/// deserialization and primary-value formatting share one utilities instance.
		/// </summary>
		private PackageSchemaDataUtilities SchemaDataUtilities {
			get {
				return _schemaDataUtilities ?? (_schemaDataUtilities = new PackageSchemaDataUtilities(_userConnection));
			}
		}

		/// <summary>
		/// Each message property creates its LocalizableString on first read and returns the same
		/// object afterwards; the string is formatted with string.Format where it is used.
		/// </summary>
		private LocalizableString SchemaParentDependencyMessage {
			get {
				return _schemaParentDependencyMessage
					?? (_schemaParentDependencyMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.Schema.SchemaParentDependency"));
			}
		}

		private LocalizableString SchemaColumnLookupDependencyMessage {
			get {
				return _schemaColumnLookupDependencyMessage
					?? (_schemaColumnLookupDependencyMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.Schema.ColumnLookupDependency"));
			}
		}

		private LocalizableString SchemaDataParentDependencyMessage {
			get {
				return _schemaDataParentDependencyMessage
					?? (_schemaDataParentDependencyMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.SchemaData.SchemaParentDependency"));
			}
		}

		private LocalizableString SchemaDataColumnLookupDependencyMessage {
			get {
				return _schemaDataColumnLookupDependencyMessage
					?? (_schemaDataColumnLookupDependencyMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.SchemaData.SchemaColumnLookupDependency"));
			}
		}

		private LocalizableString SqlScriptDependencyMessage {
			get {
				return _sqlScriptDependencyMessage
					?? (_sqlScriptDependencyMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.SqlScript.SqlScriptDependency"));
			}
		}

		private LocalizableString ReferenceSchemaNotSetMessage {
			get {
				return _referenceSchemaNotSetMessage
					?? (_referenceSchemaNotSetMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.Schema.ReferenceSchemaNotSet"));
			}
		}

		private LocalizableString PackageNotFoundMessage {
			get {
				return _packageNotFoundMessage
					?? (_packageNotFoundMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.Schema.PackageNotFound"));
			}
		}

		private LocalizableString SchemaDataColumnForceUpdateSetMessage {
			get {
				return _schemaDataColumnForceUpdateSetMessage
					?? (_schemaDataColumnForceUpdateSetMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.SchemaData.SchemaDataColumnForceUpdateSet"));
			}
		}

		private LocalizableString IdColumnIsSchemaDataKeyMessage {
			get {
				return _idColumnIsSchemaDataKeyMessage
					?? (_idColumnIsSchemaDataKeyMessage =
						new LocalizableString("Norlelia.Core",
							"PackageValidator.ValidateMessage.SchemaData.IdColumnIsSchemaDataKey"));
			}
		}

		/// <summary>
		/// Workspace of the current connection; every database query here filters SysPackage by
		/// this id so records of other workspaces are never matched.
		/// </summary>
		private Guid WorkspaceId {
			get {
				return _userConnection.Workspace.Id;
			}
		}

		private Dictionary<Guid, Guid> _packageUIdToIdMap;

		/// <summary>
		/// Map from package UId to database Id, loaded on the first read and kept for this
		/// instance; a package added to the database later is not in it, and the dictionary indexer
		/// then throws KeyNotFoundException.
		/// </summary>
		private Dictionary<Guid, Guid> PackageUIdToIdMap {
			get {
				return _packageUIdToIdMap ?? (_packageUIdToIdMap =
					PackageDBStorageUtilities.GetPackageUIdToIdMap(_userConnection));
			}
		}

		private IFile _fileWrapper;

		/// <summary>
		/// File access used by GetIsPackageValid; it is internal and settable so another IFile
		/// implementation can be supplied, otherwise a FileWrapper is created on first read.
		/// </summary>
		internal IFile FileWrapper {
			get {
				return _fileWrapper ?? (_fileWrapper = new FileWrapper());
			}
			set {
				_fileWrapper = value;
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Start of validation of one item type.
		/// </summary>
		public event EventHandler<ItemTypeValidationEventArgs> ItemTypeValidationStart;

		/// <summary>
		/// The On* raisers check for subscribers and then invoke the event synchronously, so
		/// handlers run before the validation step continues.
		/// </summary>
		private void OnItemTypeValidationStart(PackageStorageObjectType itemType) {
			if (ItemTypeValidationStart == null) {
				return;
			}
			var eventArgs = new ItemTypeValidationEventArgs(itemType);
			ItemTypeValidationStart(this, eventArgs);
		}

		/// <summary>
		/// End of validation of one item type.
		/// </summary>
		public event EventHandler<ItemTypeValidationEventArgs> ItemTypeValidationFinish;

		private void OnItemTypeValidationFinish(PackageStorageObjectType itemType) {
			if (ItemTypeValidationFinish == null) {
				return;
			}
			var eventArgs = new ItemTypeValidationEventArgs(itemType);
			ItemTypeValidationFinish(this, eventArgs);
		}

		/// <summary>
		/// Start of validation of item.
		/// </summary>
		public event EventHandler<ItemValidationEventArgs> ItemValidationStart;

		private void OnItemValidationStart(Descriptor item) {
			if (ItemValidationStart == null) {
				return;
			}
			var eventArgs = new ItemValidationEventArgs(item);
			ItemValidationStart(this, eventArgs);
		}


		/// <summary>
		/// End of validation of item.
		/// </summary>
		public event EventHandler<ItemValidationEventArgs> ItemValidationFinish;

		private void OnItemValidationFinish(Descriptor item) {
			if (ItemValidationFinish == null) {
				return;
			}
			var eventArgs = new ItemValidationEventArgs(item);
			ItemValidationFinish(this, eventArgs);
		}

		/// <summary>
		/// Validation error.
		/// </summary>
		public event EventHandler<ItemValidationCheckFailEventArgs> ItemValidationCheckFail;

		/// <summary>
		/// Single route for every validation message: it wraps the descriptor, type and text into
		/// an ItemValidationMessage, so collecting overloads only need to subscribe to this one
		/// event.
		/// </summary>
		private void OnItemValidationCheckFail(Descriptor item, MessageType messageType, string message) {
			if (ItemValidationCheckFail == null) {
				return;
			}
			var eventArgs = new ItemValidationCheckFailEventArgs(
				new ItemValidationMessage(item, new ResultMessage(messageType, message)));
			ItemValidationCheckFail(this, eventArgs);
		}

		/// <summary>
		/// Hierarchy validation error.
		/// </summary>
		public event EventHandler<HierarchyValidationFailEventArgs> HierarchyValidationFail;

		/// <summary>
		/// Raised for package-level load and dependency problems that have no item descriptor; it
		/// goes through EventUtilities.RaiseSafe instead of a direct invocation.
		/// </summary>
		private void OnHierarchyValidationFail(Exception exception) {
			var eventArgs = new HierarchyValidationFailEventArgs(exception);
			EventUtilities.RaiseSafe(HierarchyValidationFail, this, eventArgs);
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Runs ValidateSqlScript for each non-deleted script of the package, wrapped in item-type
		/// and item start/finish events.
		/// </summary>
		private bool ValidateSqlScripts(Package package, PackageStorage packageStorage,
				IPackageContentProvider[] contentProviders) {
			OnItemTypeValidationStart(PackageStorageObjectType.SqlScript);
			bool result = true;
			foreach (SqlScriptDescriptor sqlScriptDescriptor in package.SqlScripts) {
				if (sqlScriptDescriptor.State != PackageStorageObjectState.Deleted) {
					OnItemValidationStart(sqlScriptDescriptor);
					// The &= keeps validating the remaining scripts after a failure, so one run
					// reports every bad script instead of stopping at the first.
					result &= ValidateSqlScript(sqlScriptDescriptor, packageStorage, contentProviders);
					OnItemValidationFinish(sqlScriptDescriptor);
				}
			}
			OnItemTypeValidationFinish(PackageStorageObjectType.SqlScript);
			return result;
		}

		/// <summary>
		/// Reads the script text from the first provider that returns a non-null stream; later
		/// providers are not asked. When no provider has it, the text stays empty and the
		/// empty-script check reports an error.
		/// </summary>
		private bool ValidateSqlScript(SqlScriptDescriptor descriptor, PackageStorage packageStorage,
				IPackageContentProvider[] contentProviders) {
			string sqlScript = string.Empty;
			foreach (IPackageContentProvider contentProvider in contentProviders) {
				using (Stream dataStream = contentProvider.GetSqlScript(descriptor.Package, descriptor)) {
					if (dataStream != null) {
						sqlScript = StreamUtilities.GetContent(dataStream);
						break;
					}
				}
			}
			return ValidateSqlScript(descriptor, sqlScript, packageStorage);
		}

		/// <summary>
		/// Runs the parent and name checks for each non-deleted schema of the package between
		/// item-type start and finish events.
		/// </summary>
		private bool ValidateSchemas(Package package, PackageStorage packageStorage) {
			OnItemTypeValidationStart(PackageStorageObjectType.Schema);
			bool result = true;
			foreach (SchemaDescriptor schema in package.Schemas) {
				if (schema.State != PackageStorageObjectState.Deleted) {
					OnItemValidationStart(schema);
					result &= ValidateSchema(schema, packageStorage);
					OnItemValidationFinish(schema);
				}
			}
			OnItemTypeValidationFinish(PackageStorageObjectType.Schema);
			return result;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits: when the parent is missing or deleted, the name conflict
		/// check does not run for that schema.
		/// </summary>
		private bool ValidateSchema(SchemaDescriptor schema, PackageStorage packageStorage) {
			return ValidateParentSchema(schema, packageStorage) && ValidateSchemaNameConflict(schema, packageStorage);
		}

		/// <summary>
		/// A schema without a parent, or whose parent UId is empty, passes; otherwise the parent
		/// must be found in the storage and must not be deleted, and either failure is one error
		/// message.
		/// </summary>
		private bool ValidateParentSchema(SchemaDescriptor schema, PackageStorage packageStorage) {
			var parentSchemaDescriptor = schema.Parent;
			if ((parentSchemaDescriptor != null) && !GuidUtilities.IsEmpty(parentSchemaDescriptor.UId)) {
				var dbParentSchemaDescriptor = packageStorage.FindSchemaByUId(parentSchemaDescriptor.UId);
				if (dbParentSchemaDescriptor == null) {
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.Schema.SchemaHaveNoParentInStorage"),
						parentSchemaDescriptor.Name, parentSchemaDescriptor.UId);
					OnItemValidationCheckFail(schema, MessageType.Error, message);
					return false;
				}
				if (dbParentSchemaDescriptor.State == PackageStorageObjectState.Deleted) {
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.Schema.SchemaIsDeleted"),
						parentSchemaDescriptor.Name, parentSchemaDescriptor.UId);
					OnItemValidationCheckFail(schema, MessageType.Error, message);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True only when the managers differ and at least one of them is outside the shared list.
		/// Example: EntitySchemaManager against SourceCodeSchemaManager gives false (clash),
		/// EntitySchemaManager against a manager not in the list gives true, and two schemas of the
		/// same manager give false.
		/// </summary>
		private bool GetCanSchemasHaveSameName(SchemaDescriptor sourceSchema, SchemaDescriptor targetSchema) {
			return (sourceSchema.ManagerName != targetSchema.ManagerName)
				&& (!_managersInCommonSchemaNamespace.Contains(sourceSchema.ManagerName)
					|| !_managersInCommonSchemaNamespace.Contains(targetSchema.ManagerName));
		}

		/// <summary>
		/// Only a non-extending schema that forbids extension is checked; each package in the
		/// storage is searched by name, and every live extending schema with that name is reported
		/// against the extending schema, not against the one being checked.
		/// </summary>
		private bool ValidateSchemaDenyExtendingConflict(SchemaDescriptor schema, PackageStorage packageStorage) {
			if (schema.ExtendParent || !schema.DenyExtending) {
				return true;
			}
			bool result = true;
			foreach (Package package in packageStorage.Packages) {
				SchemaDescriptor conflictSchema = package.FindSchemaByName(schema.Name);
				if ((conflictSchema != null) && conflictSchema.State != PackageStorageObjectState.Deleted
					&& conflictSchema.ExtendParent) {
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.Schema" +
						".NotExtendableSchemaIsExtendedInStorage"),
						conflictSchema.Package.Name, conflictSchema.Caption);
					OnItemValidationCheckFail(conflictSchema, MessageType.Error, message);
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// An extending schema passes at once because it is meant to reuse its parent's name; other
		/// schemas are compared with every schema of every package in the storage.
		/// </summary>
		private bool ValidateSchemaNameConflict(SchemaDescriptor schema, PackageStorage packageStorage) {
			if (schema.ExtendParent) {
				return true;
			}
			bool result = true;
			foreach (Package package in packageStorage.Packages) {
				foreach (SchemaDescriptor conflictSchema in package.Schemas) {
					// True when this candidate clashes: live, not extending, same name, different
					// UId and not allowed by GetCanSchemasHaveSameName; the UId test keeps the
					// schema from matching itself.
					bool isValid = (conflictSchema.State != PackageStorageObjectState.Deleted)
						&& !conflictSchema.ExtendParent
						&& (conflictSchema.Name == schema.Name)
						&& (conflictSchema.UId != schema.UId)
						&& !GetCanSchemasHaveSameName(conflictSchema, schema);
					// Each clash is reported against the conflicting schema with its package,
					// caption and UId, and the loop continues so every clash is listed.
					if (!isValid) {
						continue;
					}
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.Schema" +
						".SchemaHasDoublesInStorage"),
						conflictSchema.Package.Name, conflictSchema.Caption, conflictSchema.UId);
					OnItemValidationCheckFail(conflictSchema, MessageType.Error, message);
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Applies only to deleted schemas: the deletion is rejected while any derived schema is
		/// still live. The message joins the quoted package names of the live derived schemas, for
		/// example two derived schemas in packages A and B give "A", "B".
		/// </summary>
		private bool ValidateDeletedSchemaHasDerived(SchemaDescriptor schema) {
			if (schema.State == PackageStorageObjectState.Deleted) {
				int notDeletedDerivedSchemasCount = schema.DerivedSchemas.Count(derivedSchema =>
					derivedSchema.State != PackageStorageObjectState.Deleted);
				if (notDeletedDerivedSchemasCount > 0) {
					string message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.Schema.DeletedSchemaHasDerived"),
						schema.Package.Name, schema.Name,
						string.Join(", ", schema.DerivedSchemas.Where(derivedSchema =>
							derivedSchema.State != PackageStorageObjectState.Deleted)
						.Select(derivedSchema => "\"" + derivedSchema.Package.Name + "\"")));
					OnItemValidationCheckFail(schema, MessageType.Error, message);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Emits warnings only and always returns true, so a missing counterpart never fails
		/// validation.
		/// </summary>
		private bool ValidateExistScriptForAllDB(SqlScriptDescriptor sqlScript, PackageStorage packageStorage) {
			DBEngineType dbEngineType = sqlScript.DBEngineType;
			// Removes every case-insensitive match of the script's engine name from its name to
			// get a base name. Example: a script named with the suffix EngineA for engine EngineA
			// becomes the base name, then base plus each other engine's name is searched in the
			// storage.
			string sqlScriptName = Regex.Replace(sqlScript.Name, dbEngineType.ToString(), string.Empty,
				RegexOptions.IgnoreCase);
			foreach (DBEngineType dbEngineTypeValue
					in ((DBEngineType[])Enum.GetValues(typeof(DBEngineType)))) {
				if (dbEngineTypeValue == dbEngineType) {
					continue;
				}
				string checkedSqlScriptName = sqlScriptName + dbEngineTypeValue;
				var targetSqlScript = SqlScriptUtilities.FindSqlScriptByName(packageStorage.Packages,
					checkedSqlScriptName);
				if (targetSqlScript == null) {
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SqlScript.HaveNoScriptForAnotherDatabase"),
						dbEngineTypeValue);
					OnItemValidationCheckFail(sqlScript, MessageType.Warning, message);
				}
			}
			return true;
		}

		private bool ValidateSqlScriptSyntax(SqlScriptDescriptor descriptor, string sqlScriptText) {
			bool result = true;
			// Syntax is checked only when the script targets the engine of the current connection,
			// since the batches are validated by that database; scripts for other engines pass
			// this check.
			if (descriptor.DBEngineType == _userConnection.DBEngine.DBEngineType) {
				// The executor returned by EnsureDBConnection is disposed when the check ends.
				using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
					string exceptionMessage;
					if (!dbExecutor.ValidateBatches(sqlScriptText, out exceptionMessage)) {
						OnItemValidationCheckFail(descriptor, MessageType.Error, exceptionMessage);
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Null and empty text both fail with the same error; whitespace-only text passes this
		/// check.
		/// </summary>
		private bool ValidateSqlScriptNotEmpty(SqlScriptDescriptor descriptor, string sqlScriptText) {
			if (string.IsNullOrEmpty(sqlScriptText)) {
				var message = (string)
					new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SqlScript.EmptyScript");
				OnItemValidationCheckFail(descriptor, MessageType.Error, message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Every script the descriptor depends on must be found by UId somewhere in the storage;
		/// each missing one gives its own error with its name and UId.
		/// </summary>
		private bool ValidateSqlScriptDependencies(SqlScriptDescriptor descriptor, PackageStorage packageStorage) {
			bool result = true;
			foreach (SqlScriptDescriptor dependsOnScript in descriptor.DependsOnScripts) {
				var sqlScript = SqlScriptUtilities.FindSqlScriptByUId(packageStorage.Packages, dependsOnScript.UId);
				if (sqlScript == null) {
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SqlScript.HaveNoDependentSqlScript"),
						dependsOnScript.Name, dependsOnScript.UId);
					OnItemValidationCheckFail(descriptor, MessageType.Error, message);
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// The empty check gates the others, since an empty text has nothing to parse; after it
		/// passes, syntax, dependencies and counterparts all run and all report.
		/// </summary>
		private bool ValidateSqlScript(SqlScriptDescriptor descriptor, string sqlScriptText,
				PackageStorage packageStorage) {
			bool result = ValidateSqlScriptNotEmpty(descriptor, sqlScriptText);
			if (result) {
				result &= ValidateSqlScriptSyntax(descriptor, sqlScriptText);
				result &= ValidateSqlScriptDependencies(descriptor, packageStorage);
				result &= ValidateExistScriptForAllDB(descriptor, packageStorage);
			}
			return result;
		}

		/// <summary>
		/// Fails when the database holds a dependency in either direction between this script and a
		/// script of another engine type.
		/// </summary>
		private bool ValidateSqlScriptDBEngineTypeDependencies(SqlScriptDescriptor descriptor) {
			if (HasInvalidDependencies(descriptor.UId, descriptor.DBEngineType)) {
				var message = (string) new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SqlScript.SqlScriptInvalidDBEngineTypeDependencies");
				OnItemValidationCheckFail(descriptor, MessageType.Error, message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Fails when the install types of dependent scripts conflict in the database; the message
		/// names the All and Application install types.
		/// </summary>
		private bool ValidateSqlScriptInstallTypeDependencies(SqlScriptDescriptor descriptor) {
			if (HasInvalidDependencies(descriptor.UId, descriptor.InstallType)) {
				string message = GetInstallTypeValidateMessage();
				OnItemValidationCheckFail(descriptor, MessageType.Error, message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Two queries joined by UNION, both limited to the workspace. The first returns 1 when
		/// this script depends on a script of another engine type; the second returns 2 when a
		/// script of another engine type depends on this script. Either constant is above zero, so
		/// any matching row makes the result true.
		/// </summary>
		internal virtual bool HasInvalidDependencies(Guid sqlScriptUId, DBEngineType dbEngineType) {
			var select = (Select)new Select(_userConnection)
				.Column(Column.Const(1))
				.From("SysSqlScriptDependency")
				.InnerJoin("SysPackageSqlScript").As("DependedScript")
					.On("DependedScript", "Id").IsEqual("SysSqlScriptDependency", "DependOnSqlScriptId")
				.InnerJoin("SysPackageSqlScript").As("Script")
					.On("Script", "Id").IsEqual("SysSqlScriptDependency", "SysSqlScriptId")
				.InnerJoin("SysPackage")
					.On("SysPackage", "Id").IsEqual("Script", "SysPackageId")
				.Where("Script", "UId").IsEqual(Column.Parameter(sqlScriptUId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And("DependedScript", "DBEngineType").IsNotEqual(Column.Parameter((int)dbEngineType))
			.Union(
				(Select)new Select(_userConnection)
				.Column(Column.Const(2))
				.From("SysSqlScriptDependency")
				.InnerJoin("SysPackageSqlScript").As("Script")
					.On("Script", "Id").IsEqual("SysSqlScriptDependency", "SysSqlScriptId")
				.InnerJoin("SysPackageSqlScript").As("DependedScript")
					.On("DependedScript", "Id").IsEqual("SysSqlScriptDependency", "DependOnSqlScriptId")
				.InnerJoin("SysPackage")
					.On("SysPackage", "Id").IsEqual("DependedScript", "SysPackageId")
				.Where("DependedScript", "UId").IsEqual(Column.Parameter(sqlScriptUId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And("Script", "DBEngineType").IsNotEqual(Column.Parameter((int)dbEngineType))
			);
			return select.ExecuteScalar<int>() > 0;
		}

		/// <summary>
		/// The first query matches when the checked install type is All and this script depends on
		/// an Application script; the second when the checked install type is Application and an
		/// All script depends on this one. So a script installed for All may not rely on an
		/// Application script, in either direction.
		/// </summary>
		internal virtual bool HasInvalidDependencies(Guid sqlScriptUId, SysPackageSqlScriptInstallType installType) {
			QueryColumnExpression allQueryParameter = Column.Parameter((int)SysPackageSqlScriptInstallType.All);
			QueryColumnExpression applicationQueryParameter = Column.Parameter(
				(int)SysPackageSqlScriptInstallType.Application);
			var select = (Select)(
				new Select(_userConnection)
				.Column(Column.Const(1))
				.From("SysSqlScriptDependency")
				.InnerJoin("SysPackageSqlScript").As("DependedScript")
					.On("DependedScript", "Id").IsEqual("SysSqlScriptDependency", "DependOnSqlScriptId")
					.And("DependedScript", "InstallType").IsEqual(applicationQueryParameter)
				.InnerJoin("SysPackageSqlScript").As("Script")
					.On("Script", "Id").IsEqual("SysSqlScriptDependency", "SysSqlScriptId")
				.InnerJoin("SysPackage")
					.On("SysPackage", "Id").IsEqual("Script", "SysPackageId")
				.Where("Script", "UId").IsEqual(Column.Parameter(sqlScriptUId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And(Column.Parameter((int)installType)).IsEqual(allQueryParameter)
			.Union(
				(Select)new Select(_userConnection)
				.Column(Column.Const(2))
				.From("SysSqlScriptDependency")
				.InnerJoin("SysPackageSqlScript").As("Script")
					.On("Script", "Id").IsEqual("SysSqlScriptDependency", "SysSqlScriptId")
					.And("Script", "InstallType").IsEqual(allQueryParameter)
				.InnerJoin("SysPackageSqlScript").As("DependedScript")
					.On("DependedScript", "Id").IsEqual("SysSqlScriptDependency", "DependOnSqlScriptId")
				.InnerJoin("SysPackage")
					.On("SysPackage", "Id").IsEqual("DependedScript", "SysPackageId")
				.Where("DependedScript", "UId").IsEqual(Column.Parameter(sqlScriptUId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And(Column.Parameter((int)installType)).IsEqual(applicationQueryParameter)
			));
			return select.ExecuteScalar<int>() > 0;

		}

		/// <summary>
		/// Counts other scripts in the same package and workspace with this name; the UId filter
		/// excludes the descriptor's own record so renaming to its current name does not count.
		/// </summary>
		internal virtual bool GetIsSqlScriptNameAlreadyExist(SqlScriptDescriptor descriptor) {
			var select = (Select)(new Select(_userConnection)
				.Column(Func.Count(Column.Asterisk()))
				.From("SysPackageSqlScript")
				.InnerJoin("SysPackage")
					.On("SysPackage", "Id").IsEqual("SysPackageSqlScript", "SysPackageId")
				.Where("SysPackageSqlScript", "Name").IsEqual(Column.Parameter(descriptor.Name))
				.And("SysPackage", "UId").IsEqual(Column.Parameter(descriptor.Package.UId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And("SysPackageSqlScript", "UId").IsNotEqual(Column.Parameter(descriptor.UId)));
			return select.ExecuteScalar<int>() > 0;
		}

		/// <summary>
		/// Both checks always run, so an invalid identifier that is also a duplicate yields two
		/// errors.
		/// </summary>
		private bool ValidateSqlScriptName(SqlScriptDescriptor descriptor) {
			bool result = true;
			if (!StringUtilities.IsValidIdentifier(descriptor.Name)) {
				var message = (string) new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SqlScript.InvalidSqlScriptName");
				OnItemValidationCheckFail(descriptor, MessageType.Error, message);
				result = false;
			}
			bool isNameAlreadyExist = GetIsSqlScriptNameAlreadyExist(descriptor);
			if (isNameAlreadyExist) {
				var message = string.Format(new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SqlScript.SqlScriptNameAlreadyExist"),
					descriptor.Name);
				OnItemValidationCheckFail(descriptor, MessageType.Error, message);
				result = false;
			}
			return result;
		}

		internal string GetInstallTypeValidateMessage() {
			return string.Format(new LocalizableString("Norlelia.Core",
				"PackageValidator.ValidateMessage.SqlScript.SqlScriptInvalidInstallTypeDependencies"),
				SysPackageSqlScriptInstallType.All.ToLocalizedString(),
				SysPackageSqlScriptInstallType.Application.ToLocalizedString());
		}

		/// <summary>
		/// Same loop as the event-raising ValidateSchemas but without start and finish events, with
		/// messages copied into the given collection while the handler is attached.
		/// </summary>
		internal bool ValidateSchemas(Package package, PackageStorage packageStorage,
				Collection<ItemValidationMessage> validationMessages) {
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				validationMessages.Add(e.ValidationMessage);
			};
			// The finally block removes the handler even when a check throws, so later validations
			// do not keep adding to this collection.
			ItemValidationCheckFail += validationFailHandler;
			try {
				bool result = true;
				foreach (SchemaDescriptor schema in package.Schemas) {
					if (schema.State != PackageStorageObjectState.Deleted) {
						result &= ValidateSchema(schema, packageStorage);
					}
				}
				return result;
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// Collects the messages of the column-parameter checks into the given collection; the
		/// handler is removed in the finally block.
		/// </summary>
		internal bool ValidateSchemaDataColumnParameters(IEnumerable<Package> packages,
				Collection<ItemValidationMessage> validationMessages) {
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				validationMessages.Add(e.ValidationMessage);
			};
			ItemValidationCheckFail += validationFailHandler;
			try {
				return ValidateSchemaDataColumnParameters(packages);
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// A null entity schema means the data's schema UId is unknown to the schema manager; the
		/// caller then skips every further check for that item.
		/// </summary>
		private bool ValidateSchemaDataExists(PackageSchemaDataDescriptor schemaData,
				EntitySchema entitySchema) {
			if (entitySchema == null) {
				var message = string.Format(new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SchemaData.SchemaDoesNotExist"),
					schemaData.Schema.UId);
				OnItemValidationCheckFail(schemaData, MessageType.Error, message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each data column's UId must exist in the entity schema; every missing column gives one
		/// error naming the UId and schema.
		/// </summary>
		private bool ValidateSchemaDataColumns(PackageSchemaDataDescriptor schemaData, EntitySchema entitySchema) {
			bool result = true;
			foreach (PackageSchemaDataColumnDescriptor column in schemaData.Columns) {
				EntitySchemaColumn entitySchemaColumn = entitySchema.Columns.FindByUId(column.ColumnUId);
				if (entitySchemaColumn == null) {
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SchemaData.ColumnDoesNotExist"),
						column.ColumnUId, entitySchema.Name);
					OnItemValidationCheckFail(schemaData, MessageType.Error, message);
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// A missing or zero-length stream passes with no checks, so an item without stored data is
		/// never a failure here.
		/// </summary>
		private bool ValidateSchemaData(PackageSchemaDataDescriptor schemaData, Stream data,
				EntitySchema entitySchema, PackageStorage packageStorage,
				IPackageContentProvider[] contentProviders) {
			if ((data == null) || data.Length == 0) {
				return true;
			}
			ICollection<Entity> loadingEntities;
			loadingEntities = SchemaDataUtilities.Deserialize(data, entitySchema);
			// Cleared before the column loop so ids seen during an earlier item do not skip checks
			// for this one.
			_validatedLookupValues.Clear();
			bool result = true;
			foreach (PackageSchemaDataColumnDescriptor columnDescriptor in schemaData.Columns) {
				EntitySchemaColumn column = entitySchema.Columns.FindByUId(columnDescriptor.ColumnUId);
				// Only lookup columns are checked; a data column missing from the schema was
				// already reported by ValidateSchemaDataColumns.
				if ((column == null) || !column.IsLookupType) {
					continue;
				}
				ICollection<string> schemasSerializedData;
				// Gathers the serialized data of every live item of the reference schema from all
				// providers, once per lookup column.
				schemasSerializedData = FindSchemaDataEntities(column.ReferenceSchema, packageStorage,
					contentProviders);
				result &= ValidateSchemaDataColumnValue(schemaData, loadingEntities, column,
					schemasSerializedData);
			}
			return result;
		}

		/// <summary>
		/// For each entity with this lookup column loaded, the referenced record must appear in the
		/// reference data texts or among the entities themselves; a record of a database view
		/// schema is never reported.
		/// </summary>
		private bool ValidateSchemaDataColumnValue(PackageSchemaDataDescriptor schemaData,
				ICollection<Entity> entities, EntitySchemaColumn column,
				IEnumerable<string> schemasSerializedData) {
			bool result = true;
			foreach (Entity entity in entities) {
				if (!entity.IsColumnValueLoaded(column)) {
					continue;
				}
				string columnValue;
				Guid recordId = entity.GetTypedColumnValue<Guid>(column.ColumnValueName);
				// Empty ids are not references, and ids already checked for this column are
				// skipped, so a value shared by many entities yields at most one message.
				if (GuidUtilities.IsEmpty(recordId) || _validatedLookupValues.Contains(recordId)) {
					continue;
				}
				EntitySchema referenceSchema = column.ReferenceSchema;
				// The record is searched as the serialized text of its primary column value, so
				// the match is a substring test on the stored texts rather than a parse.
				columnValue = SchemaDataUtilities.GetSerializedPrimaryColumnValueString(
					referenceSchema.PrimaryColumn.UId, recordId);
				if (!referenceSchema.IsDBView && !schemasSerializedData.Any(data => data.Contains(columnValue))
						&& !entities.Any(entity2 => entity2.PrimaryColumnValue.Equals(recordId))) {
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SchemaData.ReferenceSchemaDataValueNotLoaded"),
						referenceSchema.Name, column.Name, recordId);
					OnItemValidationCheckFail(schemaData, MessageType.Error, message);
					result = false;
				}
				// The id is marked checked whether it failed or passed.
				_validatedLookupValues.Add(recordId);
			}
			// Cleared at the end so the next column starts with no skipped ids.
			_validatedLookupValues.Clear();
			return result;
		}

		/// <summary>
		/// Returns the cached texts for a schema UId when present; otherwise reads the Data column
		/// of every schema-data record of that schema in the workspace, keeps the non-empty ones
		/// and caches the collection, including an empty one.
		/// </summary>
		private Collection<string> FindReferenceSchemaData(Guid schemaUId) {
			if (_schemaDataCache.ContainsKey(schemaUId)) {
				return _schemaDataCache[schemaUId];
			}
			var result = new Collection<string>();
			var refSchemaDataSelect = ((Select)new Select(_userConnection)
				.Column("SchemaData", "Data").As("ReferenceSchemaData")
				.From("SysPackageSchemaData").As("SchemaData")
				.InnerJoin("SysPackage").As("Package")
					.On("Package", "Id").IsEqual("SchemaData", "SysPackageId")
				.InnerJoin("SysSchema").As("Schema")
					.On("Schema", "Id").IsEqual("SchemaData", "SysSchemaId")
				.Where("Schema", "UId").IsEqual(Column.Parameter(schemaUId))
				.And("Package", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId)));
			refSchemaDataSelect.ExecuteReader(reader => {
				using (Stream referenceStream = DBUtilities.GetStreamValue(reader, "ReferenceSchemaData")) {
					if ((referenceStream != null) && referenceStream.Length > 0) {
						result.Add(StreamUtilities.GetContent(referenceStream));
					}
				}
			});
			_schemaDataCache.Add(schemaUId, result);
			return result;
		}

		/// <summary>
		/// Counts other schema-data records in the same package and workspace with this name; the
		/// UId filter keeps the item from matching itself.
		/// </summary>
		private bool ValidateSchemaDataName(PackageSchemaDataDescriptor schemaData) {
			Guid packageUId = schemaData.Package.UId;
			var select = ((Select)new Select(_userConnection)
				.Column(Func.Count(Column.Asterisk())).As("SchemaCount")
				.From("SysPackageSchemaData").As("SchemaData")
				.InnerJoin("SysPackage").As("Package")
					.On("Package", "Id").IsEqual("SchemaData", "SysPackageId")
				.Where("SchemaData", "Name").IsEqual(Column.Parameter(schemaData.Name))
				.And("Package", "UId").IsEqual(Column.Parameter(packageUId))
				.And("SchemaData", "UId").IsNotEqual(Column.Parameter(schemaData.UId))
				.And("Package", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId)));
			if (select.ExecuteScalar<int>() > 0) {
				var message = string.Format(new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SchemaData.SchemaDataNameAlreadyExist"),
					schemaData.Name);
				OnItemValidationCheckFail(schemaData, MessageType.Error, message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// At least one data column must be marked as key, otherwise existing records cannot be
		/// matched; no columns at all also fails.
		/// </summary>
		private bool ValidateSchemaDataKey(PackageSchemaDataDescriptor schemaData) {
			bool keyExist = schemaData.Columns.Any(column => {
				return column.IsKey;
			});
			if (!keyExist) {
				OnItemValidationCheckFail(schemaData, MessageType.Error,
					new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SchemaData.KeyNotExist"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Fails when the primary column is a key together with any other key column; the primary
		/// column alone, or only other columns, pass.
		/// </summary>
		private bool ValidateSchemaDataKeyPrimaryColumnUnique(EntitySchema entitySchema,
				PackageSchemaDataDescriptor schemaData) {
			Guid primaryColumnUId = entitySchema.PrimaryColumn.UId;
			bool primaryColumnIsKey = schemaData.Columns.Any(column => {
				return (column.ColumnUId == primaryColumnUId) && column.IsKey;
			});
			bool secondaryColumnsIsKey = schemaData.Columns.Any(column => {
				return (column.ColumnUId != primaryColumnUId) && column.IsKey;
			});
			if (primaryColumnIsKey && secondaryColumnsIsKey) {
				OnItemValidationCheckFail(schemaData, MessageType.Error,
					new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SchemaData.KeyPrimaryColumnNotUnique"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Both caches are cleared first so nothing from an earlier call affects this item.
		/// </summary>
		private bool ValidateSchemaDataReferences(EntitySchema entitySchema, PackageSchemaDataDescriptor schemaData,
				ICollection<Entity> loadingEntities) {
			_validatedLookupValues.Clear();
			_schemaDataCache.Clear();
			bool result = true;
			foreach (PackageSchemaDataColumnDescriptor column in schemaData.Columns) {
				EntitySchemaColumn entitySchemaColumn = entitySchema.Columns.FindByUId(column.ColumnUId);
				if ((entitySchemaColumn == null) || !entitySchemaColumn.IsLookupType) {
					continue;
				}
				// Reference data is read from the database for the column's reference schema UId,
				// unlike the storage-based path that reads from content providers.
				Collection<string> referenceSchemasSerializedData = FindReferenceSchemaData(
					entitySchemaColumn.ReferenceSchemaUId);
				result &= ValidateSchemaDataColumnValue(schemaData, loadingEntities, entitySchemaColumn,
					referenceSchemasSerializedData);
				// Clearing after each column means the next column reads the database again even
				// for the same reference schema.
				_schemaDataCache.Clear();
			}
			return result;
		}

		/// <summary>
		/// An empty item UId is reported as a warning and returns false before any query, because
		/// the query excludes the item by UId.
		/// </summary>
		private bool ValidateSchemaDataDuplicate(PackageSchemaDataDescriptor schemaData,
				ICollection<Entity> loadingEntities)
		{
			if (GuidUtilities.IsEmpty(schemaData.UId)) {
				OnItemValidationCheckFail(schemaData, MessageType.Warning, new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.SchemaData.EmptyItemIdentifier"));
				return false;
			}
			Guid packageUId = schemaData.Package.UId;
			Guid schemaUId = schemaData.Schema.UId;
			bool result = true;
			// One query lists every other schema-data record of the same schema in the workspace,
			// with captions and package data for the message.
			Select select = (Select)new Select(_userConnection)
				.Column("SchemaData", "Data").As("Data")
				.Column("SchemaData", "Name").As("SchemaDataName")
				.Column("Schema", "Name").As("SchemaName")
				.Column("Schema", "Caption").As("SchemaCaption")
				.Column("Package", "UId").As("PackageUId")
				.Column("Package", "Name").As("PackageName")
				.From("SysPackageSchemaData").As("SchemaData")
				.InnerJoin("SysPackage").As("Package")
					.On("Package", "Id").IsEqual("SchemaData", "SysPackageId")
				.InnerJoin("SysSchema").As("Schema")
					.On("Schema", "Id").IsEqual("SchemaData", "SysSchemaId")
				.Where("SchemaData", "UId").IsNotEqual(Column.Parameter(schemaData.UId))
				.And("Schema", "UId").IsEqual(Column.Parameter(schemaUId))
				.And("Package", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			foreach (Entity entity in loadingEntities) {
				Guid primaryColumnValue = entity.PrimaryColumnValue;
				var columnValue = SchemaDataUtilities.GetSerializedPrimaryColumnValueString(
					entity.Schema.PrimaryColumn.UId, primaryColumnValue);
				// The query runs again for each loading entity, so the cost grows with entities
				// times matching records.
				select.ExecuteReader(reader => {
					using (Stream dataStream = DBUtilities.GetStreamValue(reader, "Data")) {
						// A null stream counts as empty text, which cannot contain the value, so
						// that record is never a match.
						string dataValue = dataStream != null ? StreamUtilities.GetContent(dataStream) : string.Empty;
						if (dataValue.Contains(columnValue)) {
							string packageName = DBUtilities.GetColumnValue<string>(reader, "PackageName");
							string schemaDataName = DBUtilities.GetColumnValue<string>(reader, "SchemaDataName");
							var schemaCaption = DBUtilities.GetColumnValue<string>(reader, "SchemaCaption");
							// The schema name is used when the caption is blank.
							if (string.IsNullOrWhiteSpace(schemaCaption)) {
								schemaCaption = DBUtilities.GetColumnValue<string>(reader, "SchemaName");
							}
							// A record already loaded by another package is only a warning and
							// leaves the result true; a record in this item's own package is an
							// error and makes it false.
							MessageType messageType = MessageType.Warning;
							if (DBUtilities.GetColumnValue<Guid>(reader, "PackageUId") == packageUId) {
								messageType = MessageType.Error;
								result = false;
							}
							var message = string.Format(new LocalizableString("Norlelia.Core",
								"PackageValidator.ValidateMessage.SchemaData.RecordAlreadyLoaded"), schemaDataName,
								packageName, primaryColumnValue, schemaCaption);
							OnItemValidationCheckFail(schemaData, messageType, message);
						}
					}
				});
			}
			return result;
		}

		/// <summary>
		/// Resolves the entity schema from metadata by the data item's schema UId, without a
		/// package context.
		/// </summary>
		private EntitySchema GetEntitySchema(PackageSchemaDataDescriptor schemaData) {
			Guid schemaUId = schemaData.Schema.UId;
			return _userConnection.EntitySchemaManager.FindInstanceFromMetaData(schemaUId);
		}

		/// <summary>
		/// Collects the entity schema columns marked as key in the data item, in the data item's
		/// column order.
		/// </summary>
		private IEnumerable<EntitySchemaColumn> GetKeySchemaColumns(PackageSchemaDataDescriptor schemaData,
				EntitySchema schema) {
			var result = new Collection<EntitySchemaColumn>();
			foreach (PackageSchemaDataColumnDescriptor column in schemaData.Columns) {
				if (column.IsKey) {
					result.Add(schema.Columns.GetByUId(column.ColumnUId));
				}
			}
			return result;
		}

		/// <summary>
		/// When the primary column is a key, uniqueness is left to the primary value and this check
		/// passes without looking at the entities.
		/// </summary>
		private bool ValidateSchemaDataDuplicateByKey(EntitySchema schema,
				PackageSchemaDataDescriptor schemaData, ICollection<Entity> loadingEntities) {
			IEnumerable<EntitySchemaColumn> keyColumnList = GetKeySchemaColumns(schemaData, schema);
			if (keyColumnList.Contains(schema.PrimaryColumn)) {
				return true;
			}
			// Stores the hash code of each entity's key text built from the key column values; a
			// hash already in the set is reported as a duplicate, with the column names and key
			// text in the message, and all entities are still scanned.
			var hashKeyCollection = new HashSet<int>();
			var keyBuilder = new StringBuilder();
			bool valid = true;
			foreach (Entity entity in loadingEntities) {
				keyBuilder.Clear();
				foreach (EntitySchemaColumn column in keyColumnList) {
					keyBuilder.AppendIfNotEmpty(",");
					keyBuilder.Append(entity.GetColumnValue(column));
				}
				string key = keyBuilder.ToString();
				if (!hashKeyCollection.Add(key.GetHashCode())) {
					string columnNames = keyColumnList.Select(column => column.Name).Concat();
					var message = string.Format(new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SchemaData.DataDuplicateByKeyFound"),
						columnNames, key);
					OnItemValidationCheckFail(schemaData, MessageType.Error, message);
					valid = false;
				}
			}
			return valid;
		}

		/// <summary>
		/// Storage-based data check: for each live data item it resolves the entity schema in the
		/// package's database context, then validates columns and references for every content
		/// provider.
		/// </summary>
		private bool ValidateSchemaData(Package package, PackageStorage packageStorage,
				IPackageContentProvider[] contentProviders) {
			OnItemTypeValidationStart(PackageStorageObjectType.SchemaData);
			bool result = true;
			foreach (PackageSchemaDataDescriptor schemaData in package.PackageData) {
				if (schemaData.State != PackageStorageObjectState.Deleted) {
					OnItemValidationStart(schemaData);
					// Uses the package's database Id so the schema is resolved as seen from that
					// package; a package UId missing from the map throws.
					Guid packageId = PackageUIdToIdMap[package.UId];
					var entitySchema = _userConnection.EntitySchemaManager.FindInstanceFromMetaData(schemaData.Schema.UId,
						packageId);
					// Without an entity schema the column and data checks cannot run, so the
					// finish event is still raised before moving on.
					if (!ValidateSchemaDataExists(schemaData, entitySchema)) {
						result = false;
						OnItemValidationFinish(schemaData);
						continue;
					}
					// Every provider's stream is validated, and the column check runs once per
					// provider as well, so the same missing column can be reported more than once.
					foreach (IPackageContentProvider contentProvider in contentProviders) {
						using (Stream streamData = contentProvider.GetPackageSchemaData(package, schemaData)) {
							result &= ValidateSchemaDataColumns(schemaData, entitySchema);
							result &= ValidateSchemaData(schemaData, streamData, entitySchema, packageStorage,
								contentProviders);
						}
					}
					OnItemValidationFinish(schemaData);
				}
			}
			OnItemTypeValidationFinish(PackageStorageObjectType.SchemaData);
			return result;
		}

		/// <summary>
		/// Texts of all live data items of the given schema in live packages, one entry per
		/// provider that returns a non-empty stream.
		/// </summary>
		private ICollection<string> FindSchemaDataEntities(EntitySchema schema, PackageStorage packageStorage,
				IPackageContentProvider[] contentProviders) {
			ICollection<string> referenceSchemasSerializedData = new Collection<string>();
			foreach (Package package in packageStorage.Packages) {
				if (package.State == PackageStorageObjectState.Deleted) {
					continue;
				}
				foreach (PackageSchemaDataDescriptor schemaDataDescriptor in package.PackageData) {
					if ((schemaDataDescriptor.State == PackageStorageObjectState
							.Deleted) || (schemaDataDescriptor.Schema.UId != schema.UId)) {
						continue;
					}
					foreach (IPackageContentProvider contentProvider in contentProviders) {
						using (Stream referenceStream = contentProvider.GetPackageSchemaData(
								schemaDataDescriptor.Package, schemaDataDescriptor)) {
							if ((referenceStream != null) && referenceStream.Length > 0) {
								referenceSchemasSerializedData.Add(StreamUtilities.GetContent(referenceStream));
							}
						}
					}
				}
			}
			return referenceSchemasSerializedData;
		}

		/// <summary>
		/// Loads the entity schema as seen from the given package UId, passing the connection.
		/// </summary>
		private EntitySchema GetEntitySchemaByUId(Guid packageUId, Guid schemaUId) {
			return _userConnection.EntitySchemaManager.GetInstanceFromMetaData(schemaUId, _userConnection,
				packageUId);
		}

		/// <summary>
		/// Finds the schema manager item by its real UId; its PackageUId tells in which package the
		/// schema lives.
		/// </summary>
		private ISchemaManagerItem<EntitySchema> GetItemSchemaByUId(Guid schemaUId) {
			return _userConnection.EntitySchemaManager.GetItemByRealUId(schemaUId);
		}

		/// <summary>
		/// Checks each own lookup column of the schema: the reference must be set, and when the
		/// referenced schema lives in another package, that package must be reachable. The schema
		/// is loaded from the current package when none is passed.
		/// </summary>
		private void SpecifyReferenceSchemasAccessibility(Package currentPackage, Collection<Package> toPackages,
				SchemaDescriptor schemaDescriptor, bool shouldHavePackageDependencies,
				EntitySchema entitySchema = null) {
			if (entitySchema == null) {
				entitySchema = GetEntitySchemaByUId(currentPackage.UId, schemaDescriptor.UId);
			}
			foreach (EntitySchemaColumn column in entitySchema.Columns) {
				// Inherited columns are skipped because they are checked on the schema that
				// declares them.
				if (!column.IsLookupType || column.IsInherited) {
					continue;
				}
				// The hierarchy column of a virtual schema is skipped.
				if (entitySchema.IsVirtual && (entitySchema.HierarchyColumn == column)) {
					continue;
				}
				Guid referenceSchemaUId = column.ReferenceSchemaUId;
				// An empty reference schema is an error and the column is skipped, since there is
				// no package to check.
				if (GuidUtilities.IsEmpty(referenceSchemaUId)) {
					string message = string.Format(ReferenceSchemaNotSetMessage, column.Name);
					OnItemValidationCheckFail(schemaDescriptor, MessageType.Error, message);
					continue;
				}
				var referenceSchema = GetItemSchemaByUId(referenceSchemaUId);
				Guid sourcePackageUId = referenceSchema.PackageUId;
				// A reference into the same package is always reachable.
				if (currentPackage.UId == sourcePackageUId) {
					continue;
				}
				Package referenceSchemaPackage = toPackages.FirstOrDefault(
					toPackage => toPackage.UId == sourcePackageUId);
				bool packageIsInDependencies = referenceSchemaPackage != null;
				// When the reference package is outside the given packages, it is an error only if
				// the caller requires dependencies; when it is inside but not reachable through
				// DependsOn, it is always an error.
				if (!packageIsInDependencies & shouldHavePackageDependencies) {
					string message = string.Format(SchemaColumnLookupDependencyMessage, column.Name,
						referenceSchema.Name, referenceSchema.PackageName);
					OnItemValidationCheckFail(schemaDescriptor, MessageType.Error, message);
				} else if (packageIsInDependencies && !GetIsPackageAccessible(currentPackage,
						referenceSchemaPackage))
				{
					string message = string.Format(SchemaColumnLookupDependencyMessage, column.Name,
						referenceSchema.Name, referenceSchemaPackage.Name);
					OnItemValidationCheckFail(schemaDescriptor, MessageType.Error, message);
				}
			}
		}

		/// <summary>
		/// For every schema, a parent in one of the given packages must be reachable from the
		/// current package, and entity schemas also have their lookup columns checked without
		/// requiring dependencies.
		/// </summary>
		private void SpecifySchemasAccessibility(Package currentPackage, Collection<Package> toPackages) {
			foreach (SchemaDescriptor schemaDescriptor in currentPackage.Schemas) {
				SchemaDescriptor parentSchemaDescriptor = schemaDescriptor.Parent;
				if (parentSchemaDescriptor != null) {
					Package parentPackage = parentSchemaDescriptor.Package;
					if (toPackages.Contains(parentPackage) && !GetIsPackageAccessible(currentPackage,
						parentPackage))
					{
						string message = string.Format(SchemaParentDependencyMessage, schemaDescriptor.Name,
							parentSchemaDescriptor.Name, parentPackage.Name);
						OnItemValidationCheckFail(schemaDescriptor, MessageType.Error, message);
					}
				}
				if (schemaDescriptor.ManagerName == "EntitySchemaManager") {
					SpecifyReferenceSchemasAccessibility(currentPackage, toPackages, schemaDescriptor,
						false);
				}
			}
		}

		/// <summary>
		/// For every data item, the package of its schema and the packages of the referenced
		/// schemas of its lookup columns must be reachable when they are among the given packages.
		/// </summary>
		private void SpecifyPackageDataAccessibility(Package currentPackage, Collection<Package> toPackages) {
			foreach (PackageSchemaDataDescriptor packageData in currentPackage.PackageData) {
				SchemaDescriptor schemaDescriptor = packageData.Schema;
				Package packageDataParentPackage = schemaDescriptor.Package;
				if (toPackages.Contains(packageDataParentPackage) && !GetIsPackageAccessible(
					currentPackage, packageDataParentPackage))
				{
					string message = string.Format(SchemaDataParentDependencyMessage, packageData.Name,
						schemaDescriptor.Name, packageDataParentPackage.Name);
					OnItemValidationCheckFail(packageData, MessageType.Error, message);
				}
				// Data whose schema cannot be loaded from this package has no lookup columns to
				// check.
				EntitySchema entitySchema = GetEntitySchemaByUId(currentPackage.UId, schemaDescriptor.UId);
				if (entitySchema == null) {
					continue;
				}
				// Only lookup columns that the data item actually carries are checked.
				Guid[] dataColumnUIds = packageData.Columns.Select(column => column.ColumnUId).ToArray();
				foreach (EntitySchemaColumn column in entitySchema.Columns) {
					if (!dataColumnUIds.Contains(column.UId) || !column.IsLookupType || column.IsInherited) {
						continue;
					}
					ISchemaManagerItem<EntitySchema> referenceSchema = GetItemSchemaByUId(column.ReferenceSchemaUId);
					Package referenceSchemaPackage = toPackages.FirstOrDefault(package =>
						package.UId == referenceSchema.PackageUId);
					if ((referenceSchemaPackage != null) && !GetIsPackageAccessible(currentPackage,
						referenceSchemaPackage))
					{
						string message = string.Format(SchemaDataColumnLookupDependencyMessage,
							packageData.Name, column.Name, referenceSchema.Name,
							referenceSchemaPackage.Name);
						OnItemValidationCheckFail(packageData, MessageType.Error, message);
					}
				}
			}
		}

		/// <summary>
		/// For every script, each script it depends on that lives in one of the given packages must
		/// be reachable from the current package.
		/// </summary>
		private void SpecifySqlScriptsAccessibility(Package currentPackage, Collection<Package> toPackages) {
			foreach (SqlScriptDescriptor sqlScript in currentPackage.SqlScripts) {
				foreach (SqlScriptDescriptor jumpTo in sqlScript.DependsOnScripts) {
					Package parentPackage = jumpTo.Package;
					if (toPackages.Contains(parentPackage) && !GetIsPackageAccessible(currentPackage,
						parentPackage))
					{
						string message = string.Format(SqlScriptDependencyMessage, sqlScript.Name,
							jumpTo.Name, parentPackage.Name);
						OnItemValidationCheckFail(sqlScript, MessageType.Error, message);
					}
				}
			}
		}

		/// <summary>
		/// Runs the schema, data and script reachability checks against one set of packages; the
		/// results are only the events raised.
		/// </summary>
		private void SpecifyPackageAccessibility(Package package, Collection<Package> toPackages) {
			SpecifySchemasAccessibility(package, toPackages);
			SpecifyPackageDataAccessibility(package, toPackages);
			SpecifySqlScriptsAccessibility(package, toPackages);
		}

		/// <summary>
		/// Sets load options for dependencies, schemas, data, scripts and resources, but not
		/// reference assemblies, and then loads, so the dependency graph and content are present
		/// for the reachability checks.
		/// </summary>
		private void LoadPackages(PackageStorage storage) {
			storage.LoadOptions = new PackageLoadOptions() {
				LoadPackagesDependencies = true,
				LoadSchemas = true,
				LoadPackageData = true,
				LoadSqlScripts = true,
				LoadReferenceAssemblies = false,
				LoadResources = true
			};
			storage.Load();
		}

		/// <summary>
		/// Depth-first search over DependsOn: true when toPackage is fromPackage or is reached
		/// through any chain of dependencies. Example: A depends on B, B on C, so A reaches C but C
		/// does not reach A.
		/// </summary>
		private bool GetIsPackageAccessible(Package fromPackage, Package toPackage) {
			if (fromPackage == toPackage) {
				return true;
			}
			foreach (Package parentPackage in fromPackage.DependsOn) {
				if (GetIsPackageAccessible(parentPackage, toPackage)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the package and, recursively, every package it depends on; a package reached
		/// through two paths is added twice, which only affects Contains and FirstOrDefault lookups
		/// by giving repeated entries.
		/// </summary>
		private Collection<Package> GetAbovePackages(Package package, Collection<Package> abovePackages = null) {
			if (abovePackages == null) {
				abovePackages = new Collection<Package>();
			}
			abovePackages.Add(package);
			foreach (Package parentPackage in package.DependsOn) {
				GetAbovePackages(parentPackage, abovePackages);
			}
			return abovePackages;
		}

		/// <summary>
		/// Every package in the storage that can reach the base package, including the base package
		/// itself.
		/// </summary>
		private Collection<Package> GetDownPackages(Package basePackage, PackageStorage storage) {
			var downPackages = new Collection<Package>();
			foreach(Package package in storage.Packages) {
				if (GetIsPackageAccessible(package, basePackage)) {
					downPackages.Add(package);
				}
			}
			return downPackages;
		}

		/// <summary>
		/// Deleted schemas are checked only for live derived schemas; other schemas are checked for
		/// name and extension conflicts against the target storage. Unlike data and scripts,
		/// deleted schemas also get start and finish events.
		/// </summary>
		private bool PrevalidateSchemas(IEnumerable<SchemaDescriptor> sourceSchemas, PackageStorage targetStorage) {
			bool result = true;
			OnItemTypeValidationStart(PackageStorageObjectType.Schema);
			foreach (SchemaDescriptor sourceSchema in sourceSchemas) {
				OnItemValidationStart(sourceSchema);
				if (sourceSchema.State == PackageStorageObjectState.Deleted) {
					result &= ValidateDeletedSchemaHasDerived(sourceSchema);
				} else {
					result &= ValidateSchemaNameConflict(sourceSchema, targetStorage);
					result &= ValidateSchemaDenyExtendingConflict(sourceSchema, targetStorage);
				}
				OnItemValidationFinish(sourceSchema);
			}
			OnItemTypeValidationFinish(PackageStorageObjectType.Schema);
			return result;
		}

		/// <summary>
		/// Passes when the package does not exist in the target yet; otherwise a target item with
		/// the same name but a different UId is an error.
		/// </summary>
		private bool PrevalidateSchemaDataName(PackageSchemaDataDescriptor sourceSchemaData,
				PackageStorage targetStorage) {
			Guid packageUId = sourceSchemaData.Package.UId;
			Package packageInStorage = targetStorage.FindPackageByUId(packageUId);
			if (packageInStorage == null) {
				return true;
			}
			Descriptor descriptorByName = packageInStorage.FindElementByName(sourceSchemaData.Name,
				PackageStorageObjectType.SchemaData);
			if ((descriptorByName != null) && (descriptorByName.UId != sourceSchemaData.UId)) {
				var message = string.Format(
					new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SchemaData.SchemaDataNameAlreadyExist"),
							descriptorByName.Name);
				// The message is reported against the target's conflicting descriptor, not the
				// source item.
				OnItemValidationCheckFail(descriptorByName, MessageType.Error, message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs the name check for each live source data item between start and finish events.
		/// </summary>
		private bool PrevalidateSchemaData(IEnumerable<PackageSchemaDataDescriptor> sourceSchemaDatas,
				PackageStorage targetStorage) {
			bool result = true;
			OnItemTypeValidationStart(PackageStorageObjectType.SchemaData);
			foreach (PackageSchemaDataDescriptor sourceSchemaData in sourceSchemaDatas) {
				if (sourceSchemaData.State == PackageStorageObjectState.Deleted) {
					continue;
				}
				OnItemValidationStart(sourceSchemaData);
				result &= PrevalidateSchemaDataName(sourceSchemaData, targetStorage);
				OnItemValidationFinish(sourceSchemaData);
			}
			OnItemTypeValidationFinish(PackageStorageObjectType.SchemaData);
			return result;
		}

		/// <summary>
		/// Same rule as for data: a target script with this name and another UId in the same
		/// package is an error.
		/// </summary>
		private bool PrevalidateSqlScriptName(SqlScriptDescriptor sourceSqlScript,
				PackageStorage targetStorage) {
			Guid packageUId = sourceSqlScript.Package.UId;
			Package packageInStorage = targetStorage.FindPackageByUId(packageUId);
			if (packageInStorage == null) {
				return true;
			}
			Descriptor descriptorByName = packageInStorage.FindSqlScriptByName(sourceSqlScript.Name);
			if ((descriptorByName != null) && (descriptorByName.UId != sourceSqlScript.UId)) {
				var message = string.Format(
					new LocalizableString("Norlelia.Core",
						"PackageValidator.ValidateMessage.SqlScript.SqlScriptNameAlreadyExist"),
						sourceSqlScript.Name);
				OnItemValidationCheckFail(descriptorByName, MessageType.Error, message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs the name check for each live source script between start and finish events.
		/// </summary>
		private bool PrevalidateSqlScripts(IEnumerable<SqlScriptDescriptor> sourceSqlScripts,
				PackageStorage targetStorage) {
			bool result = true;
			OnItemTypeValidationStart(PackageStorageObjectType.SqlScript);
			foreach (SqlScriptDescriptor sourceSqlScript in sourceSqlScripts) {
				if (sourceSqlScript.State == PackageStorageObjectState.Deleted) {
					continue;
				}
				OnItemValidationStart(sourceSqlScript);
				result &= PrevalidateSqlScriptName(sourceSqlScript, targetStorage);
				OnItemValidationFinish(sourceSqlScript);
			}
			OnItemTypeValidationFinish(PackageStorageObjectType.SqlScript);
			return result;
		}

		/// <summary>
		/// Reports a warning and returns false at the first key column named Id, compared without
		/// case; later columns are not examined.
		/// </summary>
		private bool ValidateIdColumnIsSchemaDataKey(PackageSchemaDataDescriptor schemaData) {
			foreach (PackageSchemaDataColumnDescriptor schemaDataColumn in schemaData.Columns) {
				bool isIdColumnAsKey = schemaDataColumn.IsKey
					&& StringUtilities.EqualsIgnoreCase(schemaDataColumn.ColumnName, "Id");
				if (isIdColumnAsKey) {
					OnItemValidationCheckFail(schemaData, MessageType.Warning, IdColumnIsSchemaDataKeyMessage);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Every column with force update set yields its own warning and makes the result false.
		/// </summary>
		private bool ValidateSchemaDataIsColumnForceUpdateResetted(PackageSchemaDataDescriptor schemaData) {
			bool isValid = true;
			foreach (PackageSchemaDataColumnDescriptor schemaDataColumn in schemaData.Columns) {
				if (schemaDataColumn.IsForceUpdate) {
					isValid = false;
					var message = string.Format(SchemaDataColumnForceUpdateSetMessage,
						schemaDataColumn.ColumnName);
					OnItemValidationCheckFail(schemaData, MessageType.Warning, message);
				}
			}
			return isValid;
		}

		/// <summary>
		/// Runs the Id-key and force-update checks on each live data item of each live package;
		/// both checks always run.
		/// </summary>
		private bool ValidateSchemaDataColumnParameters(IEnumerable<Package> packages) {
			OnItemTypeValidationStart(PackageStorageObjectType.SchemaData);
			bool result = true;
			foreach (Package package in packages) {
				if (package.State == PackageStorageObjectState.Deleted) {
					continue;
				}
				foreach (PackageSchemaDataDescriptor schemaData in package.PackageData) {
					if (schemaData.State == PackageStorageObjectState.Deleted) {
						continue;
					}
					OnItemValidationStart(schemaData);
					result &= ValidateIdColumnIsSchemaDataKey(schemaData);
					result &= ValidateSchemaDataIsColumnForceUpdateResetted(schemaData);
					OnItemValidationFinish(schemaData);
				}
			}
			OnItemTypeValidationFinish(PackageStorageObjectType.SchemaData);
			return result;
		}

		/// <summary>
		/// Reports every load error stored for a package descriptor as a hierarchy failure; the
		/// result is true only when there are none.
		/// </summary>
		private bool ValidatePackages(PackageStorage packageStorage) {
			var errorExceptions = packageStorage.ItemErrors
				.Where(storageError => storageError.Descriptor is Package)
				.Select(storageError => storageError.Exception).ToList();
			foreach (Exception exception in errorExceptions) {
				OnHierarchyValidationFail(exception);
			}
			return errorExceptions.IsEmpty();
		}

		/// <summary>
		/// Collects every dependency name of the source packages and reports each one that names no
		/// package in the source or target storage.
		/// </summary>
		private bool ValidatePackageDependencies(PackageStorage sourceStorage, PackageStorage targetStorage) {
			var allPackageDependencyNames = new HashSet<string>();
			foreach (Package package in sourceStorage.Packages) {
				allPackageDependencyNames.AddRange(package.GetDependsOnPackageNames());
			}
			var allPackageNames = new HashSet<string>();
			allPackageNames.AddRange(sourceStorage.Packages.Select(package => package.Name));
			allPackageNames.AddRange(targetStorage.Packages.Select(package => package.Name));
			// Example: source package A depends on B and C, the source holds A and the target
			// holds B; only C is missing, which gives one exception and false.
			IEnumerable<string> missedPackageNames = allPackageDependencyNames.Except(allPackageNames);
			bool isValid = missedPackageNames.IsEmpty();
			if (!isValid) {
				foreach (string missedPackageName in missedPackageNames) {
					var exception = new InvalidPackageDependencyException(string.Format(
						new LocalizableString("Norlelia.Core",
						"PackageDBStorage.Exception.DependedPackageNameNotFound"), missedPackageName));
					OnHierarchyValidationFail(exception);
				}
			}
			return isValid;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// A package counts as valid when its descriptor.json exists in the folder named after it
		/// under the workspace package copy path.
		/// </summary>
		public virtual bool GetIsPackageValid(string packageName) {
			string packagePath = Path.Combine(Path.Combine(
				_userConnection.AppConnection.Workspace.PackageCopyPath, packageName), "descriptor.json");
			return FileWrapper.Exists(packagePath);
		}

		/// <summary>
		/// Проверяет пакет.
		/// </summary>
		/// <param name="packageStorage">Стоорадж пакетов.</param>
		/// <param name="options">Опции валидации.</param>
		/// <param name="contentProviders">Провайдеры содержимого пакетов.</param>
		/// <returns>Итог валидации.</returns>
		public bool Validate(PackageStorage packageStorage, PackageValidationOptions options,
				params IPackageContentProvider[] contentProviders) {
			// Null storage or options throw before any event is raised.
			if (packageStorage == null) {
				throw new ArgumentNullOrEmptyException("packageStorage");
			}
			if (options == null) {
				throw new ArgumentNullOrEmptyException("options");
			}
			// With no providers passed, the storage's own content provider is used.
			if (contentProviders.Length == 0) {
				contentProviders = new[] { packageStorage.GetPackageContentProvider() };
			}
			bool result = true;
			// Packages that are deleted, or whose maintainer differs from the connection's, are
			// skipped.
			foreach (Package package in packageStorage.Packages) {
				if (package.State == PackageStorageObjectState.Deleted ||
					_userConnection.Maintainer != package.Maintainer) {
					continue;
				}
				OnItemValidationStart(package);
				// Data, schemas and scripts are validated in that order per package, and each
				// enabled group runs even when an earlier one failed.
				if (options.ValidateSchemaData) {
					result &= ValidateSchemaData(package, packageStorage, contentProviders);
				}
				if (options.ValidateSchemas) {
					result &= ValidateSchemas(package, packageStorage);
				}
				if (options.ValidateSqlScripts) {
					result &= ValidateSqlScripts(package, packageStorage, contentProviders);
				}
				OnItemValidationFinish(package);
			}
			return result;
		}

		/// <summary>
		/// Проверяет пакет.
		/// </summary>
		/// <param name="packageStorage">Хранилище пакетов.</param>
		/// <param name="options">Опции валидации.</param>
		/// <param name="result">Коллекция результатов проверки.</param>
		/// <returns>Итог валидации.</returns>
		public bool Validate(PackageStorage packageStorage, PackageValidationOptions options,
				Collection<ItemValidationMessage> result) {
			// Collects every message raised during the nested Validate call into the caller's
			// collection; the finally block removes the handler even if validation throws.
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				result.Add(e.ValidationMessage);
			};
			ItemValidationCheckFail += validationFailHandler;
			try {
				// Calls the provider overload with no providers, so the storage's own provider is
				// used.
				return Validate(packageStorage, options);
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// Prevalidates source storage for apply to target storage.
		/// </summary>
		/// <param name="sourceStorage">Source storage.</param>
		/// <param name="targetStorage">Target storage.</param>
		/// <param name="options">Validation options.</param>
		/// <returns>Validation result.</returns>
		public bool Validate(PackageStorage sourceStorage, PackageStorage targetStorage,
				PackageValidationOptions options) {
			// Null arguments throw before any event is raised.
			if (sourceStorage == null) {
				throw new ArgumentNullOrEmptyException("sourceStorage");
			}
			if (targetStorage == null) {
				throw new ArgumentNullOrEmptyException("targetStorage");
			}
			if (options == null) {
				throw new ArgumentNullOrEmptyException("options");
			}
			bool result = true;
			// Hierarchy checks run before the item checks, and their failure does not stop the
			// item checks.
			if (options.ValidateHierarchy) {
				result &= ValidatePackages(sourceStorage);
				result &= ValidatePackageDependencies(sourceStorage, targetStorage);
			}
			// Each live source package is prevalidated against the target by the enabled groups.
			foreach (Package package in sourceStorage.Packages) {
				if (package.State == PackageStorageObjectState.Deleted) {
					continue;
				}
				OnItemValidationStart(package);
				if (options.ValidateSchemaData) {
					result &= PrevalidateSchemaData(package.PackageData, targetStorage);
				}
				if (options.ValidateSchemas) {
					result &= PrevalidateSchemas(package.Schemas, targetStorage);
				}
				if (options.ValidateSqlScripts) {
					result &= PrevalidateSqlScripts(package.SqlScripts, targetStorage);
				}
				OnItemValidationFinish(package);
			}
			return result;
		}

		/// <summary>
		/// Проверяет запись схемы данных.
		/// </summary>
		/// <param name="schemaData">Запись схемы данных пакета.</param>
		/// <param name="loadingEntities">Список сущностей на загрузку.</param>
		/// <param name="result">Результат проверки.</param>
		/// <returns>Результат проверки.</returns>
		public bool ValidateSchemaData(PackageSchemaDataDescriptor schemaData,
				ICollection<Entity> loadingEntities, Collection<ItemValidationMessage> result) {
			// Messages from every check go into the caller's collection while the handler is
			// attached.
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				result.Add(e.ValidationMessage);
			};
			ItemValidationCheckFail += validationFailHandler;
			try {
				EntitySchema schema = GetEntitySchema(schemaData);
				// All six checks run regardless of earlier failures, so the caller receives every
				// message for the item.
				var resultValue = ValidateSchemaDataName(schemaData);
				if (!ValidateSchemaDataDuplicate(schemaData, loadingEntities)) {
					resultValue = false;
				}
				if (!ValidateSchemaDataReferences(schema, schemaData, loadingEntities)) {
					resultValue = false;
				}
				if (!ValidateSchemaDataKey(schemaData)) {
					resultValue = false;
				}
				if (!ValidateSchemaDataKeyPrimaryColumnUnique(schema, schemaData)) {
					resultValue = false;
				}
				if (!ValidateSchemaDataDuplicateByKey(schema, schemaData, loadingEntities)) {
					resultValue = false;
				}
				return resultValue;
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// Проверяет скрипт БД.
		/// </summary>
		/// <param name="descriptor">Дескриптор схемы данных.</param>
		/// <param name="sqlScriptText">Текст скрипта.</param>
		/// <param name="result">Коллекция результатов проверки.</param>
		/// <returns>Результат проверки.</returns>
		public bool ValidateSqlScript(SqlScriptDescriptor descriptor, string sqlScriptText,
				Collection<ItemValidationMessage> result) {
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				result.Add(e.ValidationMessage);
			};
			ItemValidationCheckFail += validationFailHandler;
			try {
				// The && stops after an empty text, so syntax is not checked for an empty script.
				var resultValue = ValidateSqlScriptNotEmpty(descriptor, sqlScriptText);
				resultValue = resultValue && ValidateSqlScriptSyntax(descriptor, sqlScriptText);
				return resultValue;
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// Проверяет запись SQL-скрипта.
		/// </summary>
		/// <param name="descriptor">Дескриптор SQL-скрипта.</param>
		/// <param name="result">Результат проверки.</param>
		/// <returns>Результат проверки.</returns>
		public bool ValidateSqlScriptData(SqlScriptDescriptor descriptor, Collection<ItemValidationMessage> result) {
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				result.Add(e.ValidationMessage);
			};
			ItemValidationCheckFail += validationFailHandler;
			try {
				// The && chain stops at the first failing check, so at most one of the three
				// groups of messages is produced.
				var resultValue = ValidateSqlScriptDBEngineTypeDependencies(descriptor);
				resultValue = resultValue && ValidateSqlScriptInstallTypeDependencies(descriptor);
				resultValue = resultValue && ValidateSqlScriptName(descriptor);
				return resultValue;
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// Проверяет возможность удаления зависимости между пакетами.
		/// </summary>
		/// <param name="storage">Хранилище пакетов.</param>
		/// <param name="packageUId">Идентификатор родительского пакета.</param>
		/// <param name="dependOnPackageUId">Идентификатор максимально высокого пакета в иерархии, происходящий из
		/// которого код может использоваться родительским пакетом.</param>
		/// <param name="result">Коллекция результатов проверки.</param>
		/// <returns>Результат проверки.</returns>
		public bool GetCanDropPackageDependency(PackageStorage storage, Guid packageUId, Guid dependOnPackageUId,
				Collection<ItemValidationMessage> result) {
			// Any message raised during the check marks the dependency as still needed.
			bool hasDependency = false;
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				// If the message has been able to get into the "result", it is a vital message and should be considered
				// within the hasDependency
				hasDependency = true;
				result.Add(e.ValidationMessage);
			};

			ItemValidationCheckFail += validationFailHandler;
			try {
				// Loads the storage with full content so dependencies and items are available for
				// the reachability checks.
				LoadPackages(storage);
				Package package = storage.FindPackageByUId(packageUId);
				Package dependOnPackage = storage.FindPackageByUId(dependOnPackageUId);
				package.RemoveDependency(dependOnPackage);
				// Everything the package could reach through the dropped dependency.
				var abovePackages = GetAbovePackages(dependOnPackage, null);
				// Every package that still reaches the package after the removal, including the
				// package itself.
				var downPackages = GetDownPackages(package, storage);
				// Each of these packages is checked for uses of anything in the packages above
				// that it can no longer reach.
				foreach (Package downPackage in downPackages) {
					SpecifyPackageAccessibility(downPackage, abovePackages);
				}
				// Returns true only when no message was raised.
				return !hasDependency;
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// Проверяет ссылки схемы в пакетах, из которых она может быть использована.
		/// </summary>
		/// <param name="storage">Хранилище пакетов.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="result">The result.</param>
		/// <returns><c>true</c>, if package schema references was validated, <c>false</c> otherwise.</returns>
		public bool ValidatePackageSchemaReferences(PackageStorage storage, EntitySchema schema,
				Collection<ItemValidationMessage> result) {
			// Any raised message marks the references as invalid and is copied into the caller's
			// collection.
			bool areReferencesValid = true;
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				areReferencesValid = false;
				result.Add(e.ValidationMessage);
			};
			ItemValidationCheckFail += validationFailHandler;
			try {
				// Looks up the package that owns the schema; a descriptor is built from the
				// schema's UId and name to carry the messages.
				Package package = storage.FindPackageByUId(schema.PackageUId);
				var schemaDescriptor = new SchemaDescriptor(schema.UId, schema.Name);
				// Without the owning package nothing else can be checked; the raised message sets
				// the flag to false before it is returned.
				if (package == null) {
					OnItemValidationCheckFail(schemaDescriptor, MessageType.Error, PackageNotFoundMessage);
					return areReferencesValid;
				}
				// The schema's package and all its dependency ancestors are the reachable set.
				var abovePackages = GetAbovePackages(package, null);
				// Dependencies are required here, so a lookup to a schema in any package outside
				// that set is an error.
				SpecifyReferenceSchemasAccessibility(package, abovePackages, schemaDescriptor, true, schema);
				return areReferencesValid;
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
		}

		/// <summary>
		/// Проверяет возможность добавления зависимости между пакетами.
		/// </summary>
		/// <param name="storage">Хранилище пакетов.</param>
		/// <param name="packageUId">Идентификатор родительского пакета.</param>
		/// <param name="dependOnPackageUId">Идентификатор максимально высокого пакета в иерархии, происходящий из
		/// которого код будет использоваться родительским пакетом.</param>
		/// <param name="result">Коллекция результатов проверки.</param>
		/// <returns>Результат проверки.</returns>
		public bool GetCanAddPackageDependency(PackageStorage storage, Guid packageUId, Guid dependOnPackageUId,
				Collection<ItemValidationMessage> result) {
			// Null result throws before the handler is attached.
			if (result == null) {
				throw new ArgumentNullOrEmptyException("result");
			}
			bool canAddPackage = true;
			EventHandler<ItemValidationCheckFailEventArgs> validationFailHandler = (sender, e) => {
				canAddPackage = false;
				result.Add(e.ValidationMessage);
			};
			ItemValidationCheckFail += validationFailHandler;
			Package package = storage.GetPackageByUId(packageUId);
			Package dependOnPackage = storage.GetPackageByUId(dependOnPackageUId);
			Guid customPackageUId = WorkspaceUtilities.GetCustomPackageUId(_userConnection);
			// A dependency on the workspace custom package is refused with an error.
			if (dependOnPackage.UId == customPackageUId) {
				var message = string.Format(new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.Package.CustomPackage"),
					dependOnPackage.Name);
				OnItemValidationCheckFail(package, MessageType.Error, message);
				// This early return removes the handler itself because it is outside the try
				// block.
				ItemValidationCheckFail -= validationFailHandler;
				return false;
			}
			package.AddDependency(dependOnPackage);
			try {
				// The sorted list is not used; the sort is called for the loop exception it throws
				// when the new dependency closes a cycle.
				storage.Packages.ToList().OrderByTopology();
			} catch(TopologicalSorterLoopsException<Package> exception) {
				// The loop is shown as names joined by arrows and closed with its first name.
				// Example: loop A, B, C gives A-->B-->C-->A.
				string packagesLoop = string.Join("-->",
					exception.Loop.Select(candidatePackage => candidatePackage.Name)) + "-->"
						+ exception.Loop.First().Name;
				string message = string.Format(new LocalizableString("Norlelia.Core",
					"PackageValidator.ValidateMessage.Package.PackagesHaveLoop"), packagesLoop);
				OnItemValidationCheckFail(package, MessageType.Error, message);
			} finally {
				ItemValidationCheckFail -= validationFailHandler;
			}
			// False when the custom package check or the loop check raised a message, true
			// otherwise.
			return canAddPackage;
		}

		#endregion
	}
}
