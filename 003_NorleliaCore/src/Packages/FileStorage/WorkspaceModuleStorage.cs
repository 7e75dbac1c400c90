/*
 * Stores compiled module files as rows of SysWorkspaceModule, keyed by the connection's workspace
 * id and a hash. Callers get a Transaction from BeginTransaction, which forwards Add, Get and Keep
 * to the private Save, Load, LoadAll and Remove methods. Those methods run their queries directly
 * on the user connection. Dispose does nothing, so each change is written as soon as its call
 * runs.
 */
namespace Norlelia.Core.Packages.FileStorage
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: WorkspaceModuleStorage

	/// <summary>
	/// Keeps the compiled modules of the workspace of a user in the database (SysWorkspaceModule: one row a
	/// module hash).
	/// </summary>
	public class WorkspaceModuleStorage : IFileStorage
	{

		#region Class: Transaction

		private class Transaction : IFileStorageTransaction
		{
			private readonly WorkspaceModuleStorage _storage;

			public Transaction(WorkspaceModuleStorage storage) {
				_storage = storage;
			}

			/// <summary>
			/// Reads the whole file into memory and stores it as one row.
			/// </summary>
			public void Add(string key, string filePath) {
				_storage.Save(key, File.ReadAllBytes(filePath));
			}

			/// <summary>
			/// An unknown hash throws ItemNotFoundException instead of writing an empty file.
			/// </summary>
			public void Get(string key, string filePath) {
				byte[] data = _storage.Load(key);
				if (data == null) {
					throw new ItemNotFoundException(key);
				}
				File.WriteAllBytes(filePath, data);
			}

			public IEnumerable<KeyValuePair<string, byte[]>> Get() {
				return _storage.LoadAll();
			}

			/// <summary>
			/// Removes every stored hash that is not among keys; an empty keys removes all modules
			/// of the workspace.
			/// </summary>
			public void Keep(IEnumerable<string> keys) {
				foreach (KeyValuePair<string, byte[]> module in _storage.LoadAll().Where(module => !keys.Contains(module.Key))) {
					_storage.Remove(module.Key);
				}
			}

			public void Dispose() {
			}
		}

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;

		/// <summary>
		/// The compiler stores the modules of a build step from parallel tasks; they share one connection.
		/// </summary>
		private readonly object _lock = new object();

		#endregion

		#region Constructors: Public

		public WorkspaceModuleStorage(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Read on every query, so each call uses the workspace the connection holds at that
		/// moment.
		/// </summary>
		private Guid WorkspaceId {
			get {
				return _userConnection.Workspace.Id;
			}
		}

		#endregion

		#region Methods: Private

		private void Remove(string hash) {
			new Delete(_userConnection).From("SysWorkspaceModule")
				.Where("SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And("Hash").IsEqual(Column.Parameter(hash))
				.Execute();
		}

		/// <summary>
		/// Deleting and then inserting under the lock makes a save replace any row with the same
		/// hash. Saving one hash twice leaves a single row holding the second data.
		/// </summary>
		private void Save(string hash, byte[] data) {
			lock (_lock) {
				Remove(hash);
				new Insert(_userConnection).Into("SysWorkspaceModule")
					.Set("Id", Column.Parameter(Guid.NewGuid()))
					.Set("SysWorkspaceId", Column.Parameter(WorkspaceId))
					.Set("Hash", Column.Parameter(hash))
					.Set("Data", Column.Parameter(data))
					.Execute();
			}
		}

		/// <summary>
		/// If no row matches, the result stays null. If the callback runs for several rows, the
		/// last one wins.
		/// </summary>
		private byte[] Load(string hash) {
			byte[] result = null;
			var select = (Select)new Select(_userConnection)
				.Column("Data")
				.From("SysWorkspaceModule")
				.Where("SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And("Hash").IsEqual(Column.Parameter(hash));
			lock (_lock) {
				PackageDBStorageUtilities.ReadRows(_userConnection, select,
					reader => result = PackageDBStorageUtilities.GetValue<byte[]>(reader, "Data"));
			}
			return result;
		}

		private IEnumerable<KeyValuePair<string, byte[]>> LoadAll() {
			var result = new List<KeyValuePair<string, byte[]>>();
			var select = (Select)new Select(_userConnection)
				.Column("Hash").Column("Data")
				.From("SysWorkspaceModule")
				.Where("SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			PackageDBStorageUtilities.ReadRows(_userConnection, select, reader => result.Add(
				new KeyValuePair<string, byte[]>(PackageDBStorageUtilities.GetValue<string>(reader, "Hash"),
					PackageDBStorageUtilities.GetValue<byte[]>(reader, "Data"))));
			return result;
		}

		#endregion

		#region Methods: Public

		public IFileStorageTransaction BeginTransaction() {
			return new Transaction(this);
		}

		#endregion

	}

	#endregion
}
