/*
 * Holds a licence record of the "SysLic" schema and imports licences from a response file.
 * LoadResponse reads the file's root Body attribute, decrypts it, unzips it into XML and loads
 * that XML. Inside a single transaction it then raises LicClearing, deletes every SysLic row,
 * saves package records with their zipped operations, and creates licence rows for personal
 * licence entries. SysPackageLoading is raised after each package save, and LicLoading after each
 * licence save. A per-event flag keeps a handler from raising its own event again. Packages are
 * looked up by name in a collection that is loaded once per instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Configuration
{
	#region Class: SysLic

	/// <exclude />
	public class SysLic : SysBaseLookup
	{

		#region Constructors

		public SysLic(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysLic";
		}

		public SysLic(SysLic source) : base(source) { }

		#endregion

		#region Fields

		/// <summary>
		/// The collection is read from the database on the first access and reused after that, so
		/// later lookups see that first snapshot.
		/// </summary>
		private Core.Entities.EntityCollection _sysPackages;
		/// <exclude/>
		private Core.Entities.EntityCollection SysPackages {
			get {
				if (_sysPackages == null) {
					_sysPackages =
						new Core.Entities.EntityCollection(UserConnection, "SysLicPackage", "SystemEntitySchemaManager");
					_sysPackages.Load(true);
				}
				return _sysPackages;
			}
		}

		private Common.CompressionUtilities _compressor;
		/// <exclude/>
		private Common.CompressionUtilities Compressor {
			get { return _compressor ?? (_compressor = new Common.CompressionUtilities()); }
		}

		#endregion

		#region Events

		#region Event: LicClearing

		/// <summary>
		/// These flags are true only while the matching handler runs; the On... methods use them to
		/// block re-entrant raising.
		/// </summary>
		private bool _isInLicClearing;
		public event EventHandler<EventArgs> LicClearing;

		public bool IsInLicClearing {
			get { return _isInLicClearing; }
		}

		#endregion

		#region Event: SysPackageLoading

		private bool _isInSysPackageLoading;
		public event EventHandler<SysPackageLoadEventArgs> SysPackageLoading;

		public bool IsInSysPackageLoading {
			get { return _isInSysPackageLoading; }
		}

		#endregion

		#region Event: LicLoading

		private bool _isInLicLoading;
		public event EventHandler<LicLoadEventArgs> LicLoading;

		public bool IsInLicLoading {
			get { return _isInLicLoading; }
		}

		#endregion

		#endregion

		#region Properties

		#region Property: SysLicPackageId

		public Guid SysLicPackageId {
			get {
				return GetTypedColumnValue<Guid>("SysLicPackageId");
			}
			set {
				SetColumnValue("SysLicPackageId", value);
				_sysLicPackage = null;
			}
		}

		#endregion

		#region Property: SysPackageName

		public string SysPackageName {
			get {
				return GetTypedColumnValue<string>("SysPackageName");
			}
			set {
				SetColumnValue("SysPackageName", value);
				if (_sysLicPackage != null) {
					_sysLicPackage.Name = value;
				}
			}
		}

		#endregion

		private SysLicPackage _sysLicPackage;
		public SysLicPackage SysLicPackage {
			get {
				return _sysLicPackage ?? (_sysLicPackage = LookupColumnEntities.GetEntity("SysLicPackage") as SysLicPackage);
			}
		}

		#region Property: Count

		public int Count {
			get {
				return GetTypedColumnValue<int>("Count");
			}
			set {
				SetColumnValue("Count", value);
			}
		}

		#endregion

		#region Property: DueDate

		public DateTime DueDate {
			get {
				return GetTypedColumnValue<DateTime>("DueDate");
			}
			set {
				SetColumnValue("DueDate", value);
			}
		}

		#endregion

		#region Property: Key

		public string Key {
			get {
				return GetTypedColumnValue<string>("Key");
			}
			set {
				SetColumnValue("Key", value);
			}
		}

		#endregion

		#region Property: StartDate

		public DateTime StartDate {
			get {
				return GetTypedColumnValue<DateTime>("StartDate");
			}
			set {
				SetColumnValue("StartDate", value);
			}
		}

		#endregion

		#region Property: LicType

		/// <summary>
		/// The getter reads a non-nullable SysLicType and converts it to the nullable type, so this
		/// getter never returns null.
		/// </summary>
		public SysLicType? LicType {
			get {
				return GetTypedColumnValue<SysLicType>("LicType");
			}
			set {
				SetColumnValue("LicType", value);
			}
		}

		#endregion

		#region Property: SSPSchemaCount

		public int SSPSchemaCount {
			get {
				return GetTypedColumnValue<int>("SSPSchemaCount");
			}
			set {
				SetColumnValue("SSPSchemaCount", value);
			}
		}

		#endregion

		#region Property: SSPAdministratedSchemaCount

		public int SSPAdministratedSchemaCount {
			get {
				return GetTypedColumnValue<int>("SSPAdministratedSchemaCount");
			}
			set {
				SetColumnValue("SSPAdministratedSchemaCount", value);
			}
		}

		#endregion

		#endregion

		#region Methods: Protected

		protected void OnLicClearing(EventArgs e) {
			// The delegate is copied to a local before the null check, so the value that was
			// checked is the one that gets invoked.
			EventHandler<EventArgs> handler = LicClearing;
			// Returns silently when there are no subscribers or when this event is already being
			// handled further up the call stack.
			if (handler == null || _isInLicClearing) {
				return;
			}
			_isInLicClearing = true;
			try {
				handler(this, e);
			} finally {
				_isInLicClearing = false;
			}
		}

		protected void OnSysPackageLoading(SysPackageLoadEventArgs e) {
			EventHandler<SysPackageLoadEventArgs> handler = SysPackageLoading;
			if (handler == null || _isInSysPackageLoading) {
				return;
			}
			_isInSysPackageLoading = true;
			try {
				handler(this, e);
			} finally {
				_isInSysPackageLoading = false;
			}
		}

		protected void OnLicLoading(LicLoadEventArgs e) {
			EventHandler<LicLoadEventArgs> handler = LicLoading;
			if (handler == null || _isInLicLoading) {
				return;
			}
			_isInLicLoading = true;
			try {
				handler(this, e);
			} finally {
				_isInLicLoading = false;
			}
		}

		#endregion

		#region Methods: Private: Load from response

		/// <summary>
		/// Each XML attribute name is used as a column name and its string value is set unchanged;
		/// for example, an attribute Code="X" sets column "Code" to "X".
		/// </summary>
		private void LoadSysPackageOperationData(XmlElement sysPackageOperationXml, EntitySchema sysPackageOperationSchema,
				EntityCollection sysPackageOperations) {
			Entity sysPackageOperation = sysPackageOperationSchema.CreateEntity(UserConnection);
			foreach (XmlAttribute sysPackageOperationXmlAttr in sysPackageOperationXml.Attributes) {
				sysPackageOperation.SetColumnValue(sysPackageOperationXmlAttr.Name, sysPackageOperationXmlAttr.Value);
			}
			sysPackageOperations.Add(sysPackageOperation);
		}

		private void LoadSysPackageOperationsData(XmlNodeList sysPackageOperationsXml,
				EntitySchema sysPackageOperationSchema, EntityCollection sysPackageOperations) {
			foreach (XmlElement sysPackageOperationXml in sysPackageOperationsXml) {
				LoadSysPackageOperationData(sysPackageOperationXml, sysPackageOperationSchema, sysPackageOperations);
			}
		}

		private void LoadSysPackageData(XmlElement sysPackageXml) {
			string name = sysPackageXml.GetAttribute("Name");
			string key = sysPackageXml.GetAttribute("Key");
			string pk = sysPackageXml.GetAttribute("PublicKey");
			// The descendant axis also finds operations nested below intermediate elements, not
			// only direct children.
			XmlNodeList sysPackageOperationsXml = sysPackageXml.SelectNodes("descendant::SysPackageOperation");
			// A package element with no operations is neither saved nor reported through
			// SysPackageLoading.
			if (sysPackageOperationsXml == null || sysPackageOperationsXml.Count == 0) {
				return;
			}
			var schemaManager = (SysLicPackageSchema)EntitySchemaManager.FindInstanceByName("SysLicPackage");
			// An existing package with the same Name is updated, otherwise a new one is created;
			// this keeps one record per package name.
			var sysLicPackage = (SysLicPackage)SysPackages.Find("Name", name);
			if (sysLicPackage == null) {
				sysLicPackage = new SysLicPackage(UserConnection) {
					Name = name
				};
			}
			EntitySchema sysPackageOperationSchema = schemaManager.SysPackageOperationSchema;
			var sysPackageOperations = new EntityCollection(UserConnection, sysPackageOperationSchema);
			LoadSysPackageOperationsData(sysPackageOperationsXml, sysPackageOperationSchema, sysPackageOperations);
			// The operations are written as an "Entities" XML object in UTF-8, then zipped into
			// the Operations column.
			var sb = new StringWriterWithEncoding(CultureInfo.InvariantCulture, Encoding.UTF8);
			using (var writer = new XmlDataWriter(new XmlDataWriterSettings(), sb)) {
				writer.WriteStartObject("Entities");
				sysPackageOperations.WriteData(writer);
				writer.WriteFinishObject();
			}
			string rawData = sb.ToString();
			sysLicPackage.Key = key;
			sysLicPackage.PublicKey = pk;
			sysLicPackage.Operations = Compressor.Zip(rawData);
			sysLicPackage.Save(true, true);
			var e = new SysPackageLoadEventArgs(sysLicPackage);
			// Subscribers are notified only after the save, so they receive a persisted package.
			OnSysPackageLoading(e);
		}

		private void LoadSysPackagesData(XmlNodeList sysPackagesXml) {
			foreach (XmlElement sysPackageXml in sysPackagesXml) {
				LoadSysPackageData(sysPackageXml);
			}
		}

		/// <summary>
		/// Dates must have a four-digit year, a month and a day separated by underscores, and
		/// surrounding whitespace is allowed; any other shape throws FormatException.
		/// </summary>
		private void LoadLic(SysLicPackage sysLicPackage, int count, string dueDateValue, string key, string startDateValue) {
			DateTime dueDate = DateTime.ParseExact(dueDateValue, "yyyy_MM_dd", CultureInfo.InvariantCulture,
				DateTimeStyles.AllowWhiteSpaces);
			DateTime startDate = DateTime.ParseExact(startDateValue, "yyyy_MM_dd", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
			var sysLic = new SysLic(UserConnection) {
				SysLicPackageId = sysLicPackage.Id,
				SysPackageName = sysLicPackage.Name,
				Count = count,
				DueDate = dueDate,
				StartDate = startDate,
				Key = key
			};
			sysLic.Save(true, true);
			var e = new LicLoadEventArgs(sysLic);
			// Raised after Save, so handlers see the stored licence.
			OnLicLoading(e);
		}

		private void LoadPersonalSysPackage(XmlElement sysPackageXml) {
			string name = sysPackageXml.GetAttribute("Name");
			var sysLicPackage = (SysLicPackage)SysPackages.Find("Name", name);
			string dueDateValue = sysPackageXml.GetAttribute("DueDate");
			string startDateValue = sysPackageXml.GetAttribute("StartDate");
			string key = sysPackageXml.GetAttribute("SignedData");
			// Personal licences are always stored with a Count of 0; the element's SignedData
			// attribute becomes the Key.
			LoadLic(sysLicPackage, 0, dueDateValue, key, startDateValue);
		}

		private void LoadPersonalSysPackages(XmlNodeList sysPackagesXml) {
			foreach (XmlElement sysPackageXml in sysPackagesXml) {
				LoadPersonalSysPackage(sysPackageXml);
			}
		}

		private void LoadPersonalLicenseData(XmlElement personalLicenseXml) {
			string id = personalLicenseXml.GetAttribute("Id");
			// The Guid constructor throws FormatException if the Id attribute is empty or
			// malformed, which ends LoadResponse before the commit.
			var guid = new Guid(id);
			var sysAdminUnit = new SysAdminUnit(UserConnection);
			// Entries whose admin unit cannot be fetched from the database are skipped without
			// error.
			if (!sysAdminUnit.FetchFromDB(guid, true)) {
				return;
			}
			XmlNodeList sysPackagesXml = personalLicenseXml.SelectNodes("descendant::SysLicPackage");
			if (sysPackagesXml == null || sysPackagesXml.Count == 0) {
				return;
			}
			LoadPersonalSysPackages(sysPackagesXml);
		}

		private void LoadPersonalLicensesData(XmlNodeList personalLicensesXml) {
			foreach (XmlElement personalLicenseXml in personalLicensesXml) {
				LoadPersonalLicenseData(personalLicenseXml);
			}
		}

		#endregion

		#region Methods: Public

		public void LoadResponse(string fileName) {
			var xmlDocument = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(fileName);
			string body = xmlDocument.DocumentElement.GetAttribute("Body");
			using (var decryptor = new Common.DESCryptoServiceProvider()) {
				// The order of the two steps matters: the body is decrypted first, then unzipped,
				// and only the result is XML text.
				body = decryptor.Decrypt(body);
				body = Compressor.UnZip(body);
			}
			using (Stream stream = new MemoryStream()) {
				using (var sw = new StreamWriter(stream)) {
					sw.Write(body);
					sw.Flush();
					// The writer leaves the position at the end of the stream, so it is rewound
					// before Load reads it.
					stream.Position = 0;
					// Loading into the same XmlDocument replaces the outer envelope with the
					// decrypted content.
					xmlDocument.Load(stream);
				}
				stream.Flush();
			}
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				var e = new EventArgs();
				// Handlers run inside the open transaction and before the delete, so they can
				// still read the current SysLic rows.
				OnLicClearing(e);
				// No Where clause is used, so every SysLic row is removed and then rebuilt from
				// the file.
				new Delete(UserConnection)
					.From("SysLic")
					.Execute(dbExecutor);
				XmlNodeList sysPackagesXml = xmlDocument.SelectNodes("//Licenses/SysPackages/SysLicPackage");
				LoadSysPackagesData(sysPackagesXml);
				// This query uses the same path as the package query above, so the same elements
				// are walked a second time as personal licence entries.
				XmlNodeList personalLicensesXml = xmlDocument.SelectNodes("//Licenses/SysPackages/SysLicPackage");
				LoadPersonalLicensesData(personalLicensesXml);
				// Reached only if every step above succeeds; an exception skips the commit.
				dbExecutor.CommitTransaction();
			}
		}

		#endregion

	}

	#endregion

}
