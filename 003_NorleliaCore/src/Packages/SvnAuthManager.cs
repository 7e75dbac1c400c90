/*
 * Reads and writes the workspace's repository list (SysRepository) and the current user's
 * credentials for it (SysRepositoryAuthData) through the query builders of the database layer.
 * Repository descriptors are loaded once and cached until SaveRepository or DeleteRepository
 * clears the cache. Credentials are read again on every access, so a change made by UpdateAuthData
 * shows at once. Lookups by address return the first descriptor, in load order, whose address is a
 * case-insensitive string prefix of the given URI.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Utilities = PackageDBStorageUtilities;

	#region Class: SvnAuthManager

	/// <summary>
	/// Repositories of the workspace (SysRepository) and the credentials of the current user for
	/// them (SysRepositoryAuthData).
	/// </summary>
	internal class SvnAuthManager : ISourceControlAuthManager
	{

		#region Fields: Private

		/// <summary>
		/// Its current user scopes the credentials queries and the credentials folder; the
		/// constructor rejects null.
		/// </summary>
		private readonly UserConnection _userConnection;
		/// <summary>
		/// Cache of all SysRepository rows. It is null until SourceControlDescriptors is first
		/// read, and it is set back to null after each save or delete so that the next read reloads
		/// it.
		/// </summary>
		private List<SourceControlDescriptor> _sourceControlDescriptors;

		#endregion

		#region Constructors: Public

		public SvnAuthManager(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		public IEnumerable<SourceControlDescriptor> SourceControlDescriptors {
			get {
				return _sourceControlDescriptors ?? (_sourceControlDescriptors = LoadSourceControlDescriptors());
			}
		}

		public IEnumerable<SourceControlAuthDescriptor> SourceControlAuthDescriptors {
			get {
				// Credentials are reloaded on every read. Only repositories that have both a
				// SysRepository row and a credentials row for the current user appear, and
				// credentials whose repository id has no descriptor are dropped.
				Dictionary<Guid, KeyValuePair<string, string>> authData = LoadAuthData();
				return SourceControlDescriptors.Where(descriptor => authData.ContainsKey(descriptor.Id))
					.Select(descriptor => new SourceControlAuthDescriptor(descriptor, authData[descriptor.Id].Key,
						authData[descriptor.Id].Value))
					.ToList();
			}
		}

		/// <summary>
		/// Addresses of the active repositories.
		/// </summary>
		public IEnumerable<Uri> Uris {
			get {
				return SourceControlDescriptors.Where(descriptor => descriptor.IsActive)
					.Select(descriptor => descriptor.Address).ToList();
			}
		}

		/// <summary>
		/// Whether the current user keeps credentials for any repository.
		/// </summary>
		public bool UseSourceControlAuthentication {
			get {
				// Runs a query on each call and is true as soon as one credentials row exists for
				// the current user, whatever repository it names.
				return LoadAuthData().Count > 0;
			}
		}

		/// <summary>
		/// Folder of the credentials cache of the current user.
		/// </summary>
		public string SourceControlAuthPath {
			get {
				// The user id in "N" format is 32 hex digits without hyphens, which gives one
				// folder per user under the system temporary folder.
				return Path.Combine(Path.GetTempPath(), "SvnAuth", _userConnection.CurrentUser.Id.ToString("N"));
			}
		}

		#endregion

		#region Methods: Private

		private List<SourceControlDescriptor> LoadSourceControlDescriptors() {
			var result = new List<SourceControlDescriptor>();
			var select = new Select(_userConnection)
				.Column("Id").Column("Name").Column("Address").Column("IsActive")
				.From("SysRepository");
			Utilities.ReadRows(_userConnection, select, reader => {
				// An address that is not an absolute URI makes the Uri constructor throw, and that
				// fails the whole load.
				result.Add(new SourceControlDescriptor(Utilities.GetValue<Guid>(reader, "Id"),
					Utilities.GetValue<string>(reader, "Name"), new Uri(Utilities.GetValue<string>(reader, "Address")),
					Utilities.GetValue<bool>(reader, "IsActive")));
			});
			return result;
		}

		private Dictionary<Guid, KeyValuePair<string, string>> LoadAuthData() {
			var result = new Dictionary<Guid, KeyValuePair<string, string>>();
			var select = (Select)new Select(_userConnection)
				.Column("SysRepositoryId").Column("Login").Column("Password")
				.From("SysRepositoryAuthData")
				.Where("SysAdminUnitId").IsEqual(Column.Parameter(_userConnection.CurrentUser.Id));
			Utilities.ReadRows(_userConnection, select, reader => {
				// This is an indexer assignment, so when several rows share a repository id the
				// last row read wins and no exception is thrown.
				result[Utilities.GetValue<Guid>(reader, "SysRepositoryId")] = new KeyValuePair<string, string>(
					Utilities.GetValue<string>(reader, "Login"), Utilities.GetValue<string>(reader, "Password"));
			});
			return result;
		}

		#endregion

		#region Methods: Public

		public SourceControlDescriptor FindSourceControlDescriptor(Guid repositoryId) {
			return SourceControlDescriptors.FirstOrDefault(descriptor => descriptor.Id == repositoryId);
		}

		public SourceControlAuthDescriptor GetAuthDataByUri(Uri sourceUri) {
			// The test is a case-insensitive string prefix, not a match by path segment. It
			// returns the first credentialed repository, in load order, whose address prefixes the
			// URI, or null if none does.
			return SourceControlAuthDescriptors.FirstOrDefault(descriptor =>
				sourceUri.ToString().StartsWith(descriptor.SourceControlDescriptor.Address.ToString(),
					StringComparison.OrdinalIgnoreCase));
		}

		public Guid GetIdByUri(Uri sourceUri) {
			SourceControlDescriptor descriptor = SourceControlDescriptors.FirstOrDefault(item =>
				sourceUri.ToString().StartsWith(item.Address.ToString(), StringComparison.OrdinalIgnoreCase));
			// Guid.Empty stands for no repository whose address prefixes the URI.
			return descriptor == null ? Guid.Empty : descriptor.Id;
		}

		/// <summary>
		/// Address of the repository; throws <see cref="ItemNotFoundException"/> (naming the package when
		/// given) for an unknown repository.
		/// </summary>
		public Uri GetUriById(Guid descriptorId, string packageName = null) {
			SourceControlDescriptor descriptor = FindSourceControlDescriptor(descriptorId);
			if (descriptor == null) {
				throw new ItemNotFoundException(packageName ?? descriptorId.ToString());
			}
			return descriptor.Address;
		}

		public void UpdateAuthData(Guid repositoryId, string login, string password) {
			Guid userId = _userConnection.CurrentUser.Id;
			// The credentials are replaced rather than edited: the current user's row for this
			// repository is deleted and a new row with a new Id is inserted. A null login or
			// password is stored as an empty string.
			new Delete(_userConnection).From("SysRepositoryAuthData")
				.Where("SysRepositoryId").IsEqual(Column.Parameter(repositoryId))
				.And("SysAdminUnitId").IsEqual(Column.Parameter(userId))
				.Execute();
			new Insert(_userConnection).Into("SysRepositoryAuthData")
				.Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("SysRepositoryId", Column.Parameter(repositoryId))
				.Set("SysAdminUnitId", Column.Parameter(userId))
				.Set("Login", Column.Parameter(login ?? string.Empty))
				.Set("Password", Column.Parameter(password ?? string.Empty))
				.Execute();
		}

		public Guid SaveRepository(SourceControlDescriptor sourceControlDescriptor) {
			// An empty Id marks a new repository and gets a fresh Guid; the returned id is the one
			// written.
			Guid id = sourceControlDescriptor.Id.IsEmpty() ? Guid.NewGuid() : sourceControlDescriptor.Id;
			// Delete followed by insert acts as an upsert by Id; credentials rows keyed by the
			// same repository id are not touched here.
			new Delete(_userConnection).From("SysRepository").Where("Id").IsEqual(Column.Parameter(id)).Execute();
			new Insert(_userConnection).Into("SysRepository")
				.Set("Id", Column.Parameter(id))
				.Set("Name", Column.Parameter(sourceControlDescriptor.Name))
				.Set("Address", Column.Parameter(sourceControlDescriptor.Address.ToString()))
				.Set("IsActive", Column.Parameter(sourceControlDescriptor.IsActive))
				.Execute();
			_sourceControlDescriptors = null;
			return id;
		}

		public void DeleteRepository(Guid repositoryId) {
			// The credentials of every user for the repository are removed first, then the
			// repository row.
			new Delete(_userConnection).From("SysRepositoryAuthData")
				.Where("SysRepositoryId").IsEqual(Column.Parameter(repositoryId)).Execute();
			new Delete(_userConnection).From("SysRepository")
				.Where("Id").IsEqual(Column.Parameter(repositoryId)).Execute();
			_sourceControlDescriptors = null;
		}

		/// <summary>
		/// Whether a package of any workspace is bound to the repository.
		/// </summary>
		public bool GetIsRepositoryInUse(Guid repositoryId) {
			var select = (Select)new Select(_userConnection)
				.Column(Func.Count(Column.Asterisk()))
				.From("SysPackage")
				.Where("SysRepositoryId").IsEqual(Column.Parameter(repositoryId));
			return select.ExecuteScalar<int>() > 0;
		}

		#endregion

	}

	#endregion
}
