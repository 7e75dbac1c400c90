namespace Norlelia.Core.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysWorkspace

	/// <summary>
	/// Workspace: a named, numbered set of packages, the providers of its schema managers and its compiled assembly.
	/// </summary>
	public class SysWorkspace : SysBaseLookup
	{

		#region Fields: Private

		private SchemaManagerProvider _schemaManagerProvider;
		private Assembly _workspaceAssembly;
		private readonly List<Guid> _administratedByRecordsSchemaUIds = new List<Guid>();
		private readonly List<string> _administratedByRecordsSchemaNames = new List<string>();
		private readonly List<Guid> _administratedByOperationsSchemaUIds = new List<Guid>();
		private readonly List<string> _administratedByOperationsSchemaNames = new List<string>();
		private readonly List<Guid> _administratedByColumnsSchemaUIds = new List<Guid>();
		private readonly List<string> _administratedByColumnsSchemaNames = new List<string>();
		private readonly List<string> _administratedColumnNames = new List<string>();

		#endregion

		#region Constructors: Public

		public SysWorkspace(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysWorkspace";
			// A core schema: found by the system entity schema manager, not among the schemas of the packages.
			EntitySchemaManagerName = "SystemEntitySchemaManager";
		}

		public SysWorkspace(SysWorkspace source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public int Number {
			get {
				return GetTypedColumnValue<int>("Number");
			}
			set {
				SetColumnValue("Number", value);
			}
		}

		public int Version {
			get {
				return GetTypedColumnValue<int>("Version");
			}
			set {
				SetColumnValue("Version", value);
			}
		}

		/// <summary>
		/// Revision of the source control repository that the workspace was last updated to.
		/// </summary>
		public int RepositoryRevisionNumber {
			get {
				return GetTypedColumnValue<int>("RepositoryRevisionNumber");
			}
			set {
				SetColumnValue("RepositoryRevisionNumber", value);
			}
		}

		public byte[] AssemblyData {
			get {
				return GetBytesValue("AssemblyData");
			}
			set {
				SetBytesValue("AssemblyData", value);
			}
		}

		/// <summary>
		/// Provider of the schema managers of the workspace, made on first use.
		/// </summary>
		public SchemaManagerProvider SchemaManagerProvider {
			get {
				return _schemaManagerProvider ?? (_schemaManagerProvider = new SchemaManagerProvider(AppConnection));
			}
		}

		/// <summary>
		/// Application of the workspace.
		/// </summary>
		public AppConnection AppConnection {
			get {
				return UserConnection.AppConnection;
			}
		}

		/// <summary>
		/// System user connection of the application.
		/// </summary>
		public UserConnection SystemUserConnection {
			get {
				return AppConnection.SystemUserConnection;
			}
		}

		/// <summary>
		/// Storage of the resources of the schemas of the workspace.
		/// </summary>
		public IResourceStorage ResourceStorage {
			get;
			set;
		}

		/// <summary>
		/// Address of the source control repository of the packages.
		/// </summary>
		public string RepositoryUri {
			get;
			set;
		}

		/// <summary>
		/// Folder of the working copies of the packages.
		/// </summary>
		public string WorkingCopyPath {
			get;
			set;
		}

		/// <summary>
		/// Folder where the packages of the workspace are copied (the working copy folder).
		/// </summary>
		public string PackageCopyPath {
			get {
				return WorkingCopyPath;
			}
		}

		/// <summary>
		/// Compiled assembly of the schemas of the workspace; setting it raises <see cref="WorkspaceAssemblyChanged"/>.
		/// </summary>
		public Assembly WorkspaceAssembly {
			get {
				return _workspaceAssembly;
			}
			set {
				if (ReferenceEquals(_workspaceAssembly, value)) {
					return;
				}
				_workspaceAssembly = value;
				WorkspaceAssemblyChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Whether the compiled assembly of the workspace is loaded.
		/// </summary>
		public bool IsWorkspaceAssemblyInitialized {
			get {
				return _workspaceAssembly != null;
			}
		}

		/// <summary>
		/// Unique identifiers of the entity schemas whose records are administrated by rights.
		/// </summary>
		public List<Guid> AdministratedByRecordsSchemaUIds {
			get {
				return _administratedByRecordsSchemaUIds;
			}
		}

		/// <summary>
		/// Names of the entity schemas whose records are administrated by rights.
		/// </summary>
		public List<string> AdministratedByRecordsSchemaNames {
			get {
				return _administratedByRecordsSchemaNames;
			}
		}

		/// <summary>
		/// Unique identifiers of the entity schemas administrated by operations.
		/// </summary>
		public List<Guid> AdministratedByOperationsSchemaUIds {
			get {
				return _administratedByOperationsSchemaUIds;
			}
		}

		/// <summary>
		/// Names of the entity schemas administrated by operations.
		/// </summary>
		public List<string> AdministratedByOperationsSchemaNames {
			get {
				return _administratedByOperationsSchemaNames;
			}
		}

		/// <summary>
		/// Unique identifiers of the entity schemas whose columns are administrated.
		/// </summary>
		public List<Guid> AdministratedByColumnsSchemaUIds {
			get {
				return _administratedByColumnsSchemaUIds;
			}
		}

		/// <summary>
		/// Names of the entity schemas whose columns are administrated.
		/// </summary>
		public List<string> AdministratedByColumnsSchemaNames {
			get {
				return _administratedByColumnsSchemaNames;
			}
		}

		/// <summary>
		/// Administrated columns, as "SchemaName.ColumnName".
		/// </summary>
		public List<string> AdministratedColumnNames {
			get {
				return _administratedColumnNames;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Raised when another compiled assembly is set for the workspace.
		/// </summary>
		public event EventHandler WorkspaceAssemblyChanged;

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysWorkspace(this);
		}

		#endregion

	}

	#endregion

}
