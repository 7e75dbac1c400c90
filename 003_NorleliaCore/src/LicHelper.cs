namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.IO.Compression;
	using System.Text;
	using System.Xml;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: LicHelper

	/// <summary>
	/// Licences of one user: the operations of the licence packages that the user holds a current licence
	/// for. A package counts when the user is an active holder of it (SysLicUser) and a licence of the
	/// package (SysLic) is in force today.
	/// </summary>
	public class LicHelper
	{
		#region Fields: Private

		private readonly HashSet<string> _licOperations = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private readonly HashSet<string> _licEntities = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, int> _licEntitiesOperations =
			new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		#endregion

		#region Constructors: Public

		public LicHelper(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Connection of the user whose licences are read.
		/// </summary>
		public UserConnection UserConnection { get; set; }

		/// <summary>
		/// Whether the licences have been read.
		/// </summary>
		public bool IsInitialized { get; private set; }

		/// <summary>
		/// Licensed operations of the user.
		/// </summary>
		public ICollection<string> LicOperations {
			get {
				return _licOperations;
			}
		}

		/// <summary>
		/// Entity schemas whose rights the licences limit.
		/// </summary>
		public ICollection<string> LicEntities {
			get {
				return _licEntities;
			}
		}

		#endregion

		#region Methods: Private

		private static string GetValue(XmlElement element, string name) {
			if (element.HasAttribute(name)) {
				return element.GetAttribute(name);
			}
			XmlElement child = element[name];
			return child == null || child.HasChildNodes && child.FirstChild.NodeType != XmlNodeType.Text
				? string.Empty
				: child.InnerText;
		}

		private Select GetUserLicPackagesSelect(Guid userId) {
			DateTime today = DateTime.UtcNow.Date;
			return new Select(UserConnection)
				.Column("SysLicPackage", "Operations")
				.From("SysLicUser")
				.InnerJoin("SysLicPackage").On("SysLicPackage", "Id").IsEqual("SysLicUser", "SysLicPackageId")
				.InnerJoin("SysLic").On("SysLic", "SysLicPackageId").IsEqual("SysLicPackage", "Id")
				.Where("SysLicUser", "SysUserId").IsEqual(Column.Parameter(userId))
				.And("SysLicUser", "Active").IsEqual(Column.Parameter(true))
				.And("SysLic", "StartDate").IsLessOrEqual(Column.Parameter(today))
				.And("SysLic", "DueDate").IsGreaterOrEqual(Column.Parameter(today)) as Select;
		}

		/// <summary>
		/// Reads the operations of a licence package (SysPackageOperation records): a gzip-packed XML document
		/// where every element with a Name value is an operation; one with a SchemaName value and a Rights value
		/// (a <see cref="SchemaOperationRightLevels"/> value) limits the rights on that entity schema. A value is
		/// an attribute of the element or a child element of that name.
		/// </summary>
		private void AddPackageOperations(byte[] operations) {
			if (operations == null || operations.Length == 0) {
				return;
			}
			string xml;
			using (var stream = new GZipStream(new MemoryStream(operations), CompressionMode.Decompress)) {
				using (var reader = new StreamReader(stream, Encoding.UTF8)) {
					xml = reader.ReadToEnd();
				}
			}
			var document = new XmlDocument { XmlResolver = null };
			document.LoadXml(xml);
			foreach (XmlElement element in document.GetElementsByTagName("*")) {
				string name = GetValue(element, "Name");
				if (!string.IsNullOrEmpty(name)) {
					_licOperations.Add(name);
				}
				string schemaName = GetValue(element, "SchemaName");
				int rights;
				if (!string.IsNullOrEmpty(schemaName) && int.TryParse(GetValue(element, "Rights"), out rights)) {
					_licEntities.Add(schemaName);
					int current;
					_licEntitiesOperations.TryGetValue(schemaName, out current);
					_licEntitiesOperations[schemaName] = current | rights;
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads the licences of the current user of <see cref="UserConnection"/>.
		/// </summary>
		/// <param name="throwLicExceptions">Whether a failure to read the licences throws
		/// <see cref="LicException"/>; otherwise the helper stays not initialized.</param>
		public void Initialize(bool throwLicExceptions) {
			_licOperations.Clear();
			_licEntities.Clear();
			_licEntitiesOperations.Clear();
			IsInitialized = false;
			try {
				Select select = GetUserLicPackagesSelect(UserConnection.CurrentUser.Id);
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
						while (reader.Read()) {
							object value = reader.GetValue(0);
							AddPackageOperations(value as byte[]);
						}
					}
				}
				IsInitialized = true;
			} catch (Exception e) {
				if (throwLicExceptions) {
					throw new LicException(new LocalizableString("Norlelia.Core",
						"LicHelper.Exception.LicHelperNotInitialized"), e);
				}
			}
		}

		/// <summary>
		/// Returns whether the user holds a licence for the operation.
		/// </summary>
		public bool GetHasOperationLicense(string operation) {
			return !string.IsNullOrEmpty(operation) && _licOperations.Contains(operation);
		}

		/// <summary>
		/// Returns the licensed rights of the user on each licensed entity schema.
		/// </summary>
		public Dictionary<string, int> GetUserLicEntitiesOperations(Guid userId) {
			if (UserConnection.CurrentUser != null && UserConnection.CurrentUser.Id == userId) {
				return new Dictionary<string, int>(_licEntitiesOperations, StringComparer.OrdinalIgnoreCase);
			}
			var helper = new LicHelper(UserConnection);
			var result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			Select select = helper.GetUserLicPackagesSelect(userId);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						helper.AddPackageOperations(reader.GetValue(0) as byte[]);
					}
				}
			}
			foreach (KeyValuePair<string, int> pair in helper._licEntitiesOperations) {
				result[pair.Key] = pair.Value;
			}
			return result;
		}

		/// <summary>
		/// Returns the rights that the licences of the user give on the entity schema.
		/// </summary>
		public SchemaOperationRightLevels GetSchemaLicRights(string schemaName) {
			int all;
			int rights;
			_licEntitiesOperations.TryGetValue("All", out all);
			_licEntitiesOperations.TryGetValue(schemaName, out rights);
			return (SchemaOperationRightLevels)(all | rights);
		}

		#endregion
	}

	#endregion
}
