namespace Norlelia.Reports
{
	#region Using:

	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using DevExpress.XtraReports.Serialization;
	using DevExpress.XtraReports.UI;

	using Norlelia.Common;
	using Norlelia.Core;
	
	#endregion

	#region Class: ReportSchema

	/// <summary>
	/// Represents report schema.
	/// </summary>
	[DesignModeProperty(Name = "Caption", Group = "General", OverrideResources = true,
		Position = 1, UsageType = DesignModeUsageType.Server)]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "Name", OverrideResources = true, Group = "General",
		Position = 2, UsageType = DesignModeUsageType.Server, IsRequired = true)]
	[DesignModeClass(ResourceManager = "Norlelia.Core", OverrideResources = true)]
	[DesignModeProperty(Name = "Body", OverrideResources = true, Group = "General",
		Position = 3, UsageType = DesignModeUsageType.Runtime, MetaPropertyName = "GC1")]
	public class ReportSchema : Schema, ISchemaManagerSchema<ReportSchema>
	{
		#region Constants: Private

		private const string BodyPropertyName = "GC1";

		private const string ReportSchemaFileExtension = "repx";

		/// <summary>
		/// Matches a designer-generated pair where a control's Tag assignment is directly followed
		/// by its Text assignment. Text is either a resources.GetString call or a literal split
		/// into at most three concatenated pieces; a caption split into more pieces does not match.
		/// </summary>
		private static readonly Regex _findControlRegex = new Regex(@"this\." +
			@"(?<ControlName>\w+)" +
			@"\.Tag\s*=\s*\""(?<Tag>.+)\""" +
			@"\;\s*" +
			@"this\." +
			@"(?<ControlName>\w+)" +
			@"\.Text" +
			@"\s*=\s*" +
			@"(resources\.GetString" +
			@"\(\""(?<ResourceName>.*)\""\);" +
		@"|\""(?<FirstLine>.+)\""" +
			@"(\;" +
				@"|\s\+\s*\""(?<SecondLine>.*)\""" +
				@"(\;" +
					@"|\s\+\s*\""(?<ThirdLine>.*)\""" +
				@"\;)))");

		/// <summary>
		/// Captures every quoted piece of the generated resourceString declaration, including later
		/// += lines, so the pieces can be joined in order into one resource text.
		/// </summary>
		private static readonly Regex _findResourcesRegex = new Regex(@"string\sresourceString\s\=\s" +
			@"(@(\""(?<Resource>.+)\""\s*;\s*)" +
			@"|(?<resStr>\""(?<Resource>.+)\""\s*\+\s*)+" +
			@"(?<lastResStr>\""(?<Resource>.+)\"";\s*)" +
				@"(resourceString\s\+=\s" +
				@"(?<resStr>\""(?<Resource>.+)\""\s*\+\s*)+" +
				@"(?<lastResStr>\""(?<Resource>.+)\"";\s*))*" +
		@")");

		#endregion

		#region Fields: Private

		/// <summary>
		/// Default parent identifier; InitializeProperties also copies this value into UId.
		/// </summary>
		private Guid _parentSchemaUId = new Guid("{2CE1F41F-B577-4786-90A8-905AF9595512}");

		private CompressionUtilities _compressor;
		private string _body;
		private ReportSchemaManager _reportSchemaManager;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportSchema"/> class.
		/// </summary>
		/// <param name="reportSchemaManager">The schema instance manager.</param>
		public ReportSchema(ReportSchemaManager reportSchemaManager) : base(reportSchemaManager) {
			_reportSchemaManager = reportSchemaManager;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportSchema"/> class
		/// with the specified source schema.
		/// </summary>
		/// <param name="source">The source schema.</param>
		public ReportSchema(ReportSchema source) : base(source) {
			_reportSchemaManager = source.ReportSchemaManager;
		}

		#endregion

		#region Fields: Private

		private bool _isParentSchemaInitialized;
		private ReportSchema _parentSchema;

		#endregion

		#region Properties: Private

		private CompressionUtilities Compressor {
			get {
				return _compressor ?? (_compressor = new CompressionUtilities());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Regular expression for find controls.
		/// </summary>
		public static Regex FindControlRegex {
			get { return _findControlRegex; }
		}

		/// <summary>
		/// Regular expression for find resources.
		/// </summary>
		public static Regex FindResourcesRegex {
			get { return _findResourcesRegex; }
		}

		/// <summary>
		/// Gets the schema manager.
		/// </summary>
		/// <value>
		/// The schema manager.
		/// </value>
		public override IManager Manager {
			get { return _reportSchemaManager; }
		}

		/// <summary>
		/// Gets or sets the schema unique identifier.
		/// </summary>
		/// <value>
		/// The schema unique identifier.
		/// </value>
		public override Guid UId {
			get {
				return base.UId;
			}
			set {
				base.UId = value;
			}
		}

		/// <summary>
		/// Gets or sets the schema name.
		/// </summary>
		/// <value>
		/// The schema name.
		/// </value>
		public override string Name {
			get {
				return base.Name;
			}
			set {
				base.Name = value;
			}
		}

		/// <summary>
		/// Sets the value of the compressed body.
		/// </summary>
		public byte[] ZipBody {
			set {
				// The bytes are unzipped and then read as UTF-8, so a caller must pass a
				// compressed UTF-8 body. This property has no getter; the text is then read back
				// through Body.
				_body = Encoding.UTF8.GetString(Compressor.UnZip(value));
			}
		}

		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
		public string Body {
			get {
				return _body;
			}
			set {
				_body = value;
			}
		}

		/// <summary>
		/// Gets the report schema manager.
		/// </summary>
		/// <value>
		/// The report schema manager.
		/// </value>
		public ReportSchemaManager ReportSchemaManager {
			get {
				return _reportSchemaManager;
			}
		}

		/// <summary>
		/// Gets or sets the parent schema's unique identifier.
		/// </summary>
		/// <value>
		/// The parent schema's unique identifier.
		/// </value>
		public Guid ParentSchemaUId {
			get {
				return _parentSchemaUId;
			}
			set {
				_parentSchemaUId = value;
				// Changing the identifier drops the cached parent, so the next read of
				// ParentSchema resolves it again.
				_parentSchema = null;
				_isParentSchemaInitialized = false;
			}
		}

		/// <summary>
		/// Gets or sets the parent schema.
		/// </summary>
		/// <value>
		/// The parent schema.
		/// </value>
		public ReportSchema ParentSchema {
			get {
				if (!_isParentSchemaInitialized) {
					// A schema loaded from metadata resolves its parent through the metadata item
					// with the system connection; otherwise it looks in the manager's instances. A
					// null result is cached as well and is not looked up again.
					if (!IsSerializedFromMetaData) {
						_parentSchema = ReportSchemaManager.FindInstanceByUId(ParentSchemaUId);
					} else {
						var parent = ReportSchemaManager.GetItemFromMetaData(ParentSchemaUId, SystemUserConnection);
						_parentSchema = parent != null ? parent.Instance : null;
					}
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			set {
				// Setting null stores Guid.Empty and marks the parent as resolved, so no lookup
				// happens later.
				_parentSchemaUId = value == null ? Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}
		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				// Only the body property is read here; every other property is handled by the base
				// class.
				case BodyPropertyName:
					Body = reader.GetStringValue();
					break;
			}
		}

		/// <summary>
		/// Initializes schema properties.
		/// </summary>
		protected virtual void InitializeProperties() {
			UId = _parentSchemaUId;
			Name = "Report";
		}

		#endregion

		#region Methods: Internal

		internal void SetLocalizableValue(Report report) {
			foreach (SchemaLocalizableString str in LocalizableStrings) {
				// A string whose control is not in the report is skipped, so stale entries never
				// fail report creation.
				XRControl c = report.FindControl(str.Name, false);
				if (c != null) {
					c.Text = str.Value.ToString();
				}
			}
		}

		#endregion

		#region Methods: Public

		public static void FindControls(out List<ReportControl> controls, string reportBody) {
			var match = FindControlRegex.Matches(reportBody);
			XRResourceManager resourceManager = null;
			controls = new List<ReportControl>();
			foreach (var m in match) {
				var m1 = (Match)m;
				if (m1.Success) {
					var rCon = new ReportControl();
					controls.Add(rCon);
					rCon.Name = m1.Groups["ControlName"].Value;
					// A Tag that is not a GUID throws a FormatException and ends the whole scan.
					rCon.UId = new Guid(m1.Groups["Tag"].Value);
					if (!string.IsNullOrEmpty(m1.Groups["ResourceName"].Value)) {
						// The resource block is parsed at most once per body, and only when some
						// control reads its text from resources.
						if (resourceManager == null) {
							var m2 = FindResourcesRegex.Match(reportBody);
							if (m2.Success) {
								var str = new StringBuilder();
								foreach (Capture resource in m2.Groups["Resource"].Captures) {
									str.Append(resource.Value);
								}
								resourceManager = new XRResourceManager(str.ToString());
							}
						}
						// If the body has no resourceString block that matches, resourceManager
						// stays null and this line throws.
						rCon.Value = resourceManager.GetString(m1.Groups["ResourceName"].Value);
					} else {
						// The unmatched pieces are empty groups, so a one-line caption "A" gives
						// "A" and "A" + "B" gives "AB".
						rCon.Value = m1.Groups["FirstLine"].Value + m1.Groups["SecondLine"].Value + m1.Groups["ThirdLine"].Value;
					}
				}
			}
			// Controls with an empty caption are dropped, so they never get localizable strings.
			controls = controls.Where(control => !string.IsNullOrEmpty(control.Value)).ToList();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Initializes the schema new item identifier.
		/// </summary>
		public override void InitializeCreatedInSchemaUId() {
		}

		/// <summary>
		/// Initializes item modification schema unique identifier.
		/// </summary>
		public override void InitializeModifiedInSchemaUId() {
		}

		/// <summary>
		/// Initializes the schema in primary state.
		/// </summary>
		public override void InitializePrimaryInfo() {
			base.InitializePrimaryInfo();
			InitializeProperties();
		}

		/// <summary>
		/// Clones schema.
		/// </summary>
		/// <returns>The schema clone.</returns>
		public override object Clone() {
			return new ReportSchema(this);
		}

		/// <summary>
		/// Assigns the parent schema; returns false if it is already the parent.
		/// </summary>
		public bool AssignParentSchema(ReportSchema parentSchema) {
			if (parentSchema != null && parentSchema.UId == ParentSchemaUId) {
				return false;
			}
			ParentSchema = parentSchema;
			return true;
		}

		/// <summary>
		/// Writes metadata to the metadata writer.
		/// </summary>
		/// <param name="writer">The metadata writer.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(BodyPropertyName, Body, string.Empty);
		}

		/// <summary>
		/// Gets schema file name.
		/// </summary>
		/// <returns>File name.</returns>
		public string GetReportSchemaFileName() {
			return Name + "." + ReportSchemaFileExtension;
		}

		public Report CreateReport(UserConnection userConnection) {
			try {
				// The generated class must be named after the schema inside the manager namespace,
				// for example Norlelia.Configuration.MyReport.
				string reportTypeName = ReportSchemaManager.Namespace + "." + Name;
				Type reportType = userConnection.Workspace.WorkspaceAssembly.GetType(reportTypeName);
				var report = Activator.CreateInstance(reportType) as Report;
				report.UserConnection = userConnection;
				SetLocalizableValue(report);
				return report;
			} catch (Exception ex) {
				throw new Exception((string)new LocalizableString("Norlelia.Reports", "Report.CanNotLoadReportFromBody"), ex);
			}
		}

		public void InitializeReportLocalizableValues() {
			List<ReportControl> controls;
			ReportSchema.FindControls(out controls, Body);
			foreach (ReportControl control in controls) {
				var localString = LocalizableStrings.FindByUId(control.UId);
				var name = control.Name;
				if (localString != null) {
					// An entry whose control has no name is removed rather than updated.
					if (string.IsNullOrEmpty(name)) {
						LocalizableStrings.Remove(localString);
					} else {
						if (control.Name != localString.Name) {
							localString.Name = control.Name;
							// After a rename the resource key is pointed at the new control name,
							// so the stored translations follow the control.
							localString.Value.SetResourceInfo(Name, control.Name);
						}
						// Only the current culture gets the caption from the body; other cultures
						// keep their values.
						localString.Value.SetCultureValue(CultureInfo.CurrentCulture, control.Value);
					}
				} else if (!string.IsNullOrEmpty(name)) {
					// A different UId with the same name replaces the old entry, so names stay
					// unique in the collection.
					var existDuplicate = LocalizableStrings.FindByName(name);
					if (existDuplicate != null) {
						LocalizableStrings.Remove(existDuplicate);
					}
					var newRecord = new SchemaLocalizableString(control.UId, control.Name) {
						Value = new LocalizableString(control.Value)
					};
					LocalizableStrings.Add(newRecord);
				}
			}
		}
		#endregion

		#region Class: ReportControl

		[DebuggerDisplay("Name={Name};Value={Value};UId={UId}")]
		public class ReportControl
		{
			private string _value;
			public Guid UId { get; set; }
			public string Name { get; set; }

			public string Value { 
				get {
					return _value;
				} 
				set {
					_value = value;
					if (!string.IsNullOrEmpty(_value)) {
						// Turns C# escape sequences from the generated source into real
						// characters, for example \n becomes a newline. The escaped backslash is
						// replaced last so that its result is not read again as the start of
						// another escape.
						_value = _value.Replace(@"\r", "\r")
							.Replace(@"\t", "\t")
							.Replace(@"\n", "\n")
							.Replace(@"\""", "\"")
							.Replace(@"\'", "'")
							.Replace(@"\\", @"\");
					}
				} 
			}
		}

		#endregion
	}

	#endregion
}
