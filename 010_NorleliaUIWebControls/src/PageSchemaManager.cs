namespace Norlelia.UI.WebControls
{
	using System.Globalization;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Process;

	/// <summary>
	/// Represents manager of Page schema.
	/// </summary>
	public class PageSchemaManager: SchemaManager<PageSchema>
	{

		#region Constructors: Public

		/// <summary>
		/// Constructor.
		/// </summary>
		public PageSchemaManager() {
			Namespace = "Norlelia.WebApp";
		}

		#endregion

		#region Constants: Protected

		/// <summary>
		/// Page element type name.
		/// </summary>
		protected override string ItemTypeName {
			get {
				return "Page";
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Caption of Page element.
		/// </summary>
		public override string ItemCaption {
			get {
				return new LocalizableString("Norlelia.UI.WebControls",
					"PageSchemaManager.ItemCaption");
			}
		}

		#endregion

		#region Property: Public

		/// <summary>
		/// The resource manager name, that stores the resource value for the manager.
		/// </summary>
		public override string ResourceManagerName {
			get {
				return "Norlelia.Core";
			}
		}

		/// <summary>
		/// Manager of controls' types into schema page.
		/// </summary>
		public PageSchemaControlTypeManager PageSchemaControlTypeManager {
			get {
				// Resolved once on first access and cached; if the cast fails the field stays null
				// and the lookup is repeated on the next access.
				if (_pageSchemaControlTypeManager == null) {
					_pageSchemaControlTypeManager = AppConnection.AppManagerProvider
						.GetManager("PageSchemaControlTypeManager") as PageSchemaControlTypeManager;
				}
				return _pageSchemaControlTypeManager;
			}
		}
		private PageSchemaControlTypeManager _pageSchemaControlTypeManager;

		/// <summary>
		/// Line type handler.
		/// </summary>
		public DataValueTypeManager DataValueTypeManager {
			get {
				// Same lazy caching as the control type manager; a null result is not cached.
				if (_dataValueTypeManager == null) {
					_dataValueTypeManager = AppConnection.AppManagerProvider
						.GetManager("DataValueTypeManager") as DataValueTypeManager;
				}
				return _dataValueTypeManager;
			}
		}
		private DataValueTypeManager _dataValueTypeManager;

		/// <summary>
		/// Системный менеджер значений.
		/// </summary>
		public SystemValueManager SystemValueManager {
			get {
				// Unlike the two managers above, this one is taken from the schema manager
				// provider, not the application manager provider.
				if (_systemValueManager == null) {
					_systemValueManager = SchemaManagerProvider.GetManager("SystemValueManager")
						as SystemValueManager;
				}
				return _systemValueManager;
			}
		}
		private SystemValueManager _systemValueManager;

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Compiling assembly generation name.
		/// </summary>
		/// <param name="name">Schema name.</param>
		protected override string GetGeneratedItemPrefix(string name) {
			// For a schema named "Home" this yields "HomeSchema.cs".
			return name + "Schema.cs";
		}

		/// <summary>
		/// Initializes default schema.
		/// </summary>
		protected override PageSchema InitializeDefSchema() {
			return new PageSchema(this);
		}

		/// <summary>
		/// Loads localizable field values.
		/// </summary>
		protected override void LoadLocalizableValues(PageSchema schemaManagerItemSchema) {
			// Localizable values are loaded only inside an HTTP request; outside one the schema
			// keeps its captions unloaded.
			if (HttpContext.Current == null) {
				return;
			}
			base.LoadLocalizableValues(schemaManagerItemSchema);
		}

		/// <summary>
		/// Returns schema code generator.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public override SchemaCodeGenerator<PageSchema> GetGenerator(UserConnection userConnection) {
			return new PageSchemaGenerator(userConnection, Namespace);
		}

		/// <summary>
		/// Returns process schema code generator.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public override ProcessSchemaGenerator GetProcessSchemaGenerator(UserConnection userConnection) {
			ProcessSchemaManager processSchemaManager = ProcessSchemaManager;
			// Generated process code goes into the process schema manager's namespace, not this
			// manager's "Norlelia.WebApp".
			var generator = new PageSchemaProcessGenerator(userConnection, processSchemaManager.Namespace);
			return generator;
		}

		/// <summary>
		/// Returns schema of element by name.
		/// </summary>
		/// <param name="name">Schema name.</param>
		public override PageSchema GetInstanceByName(string name) {
			// A request for the manager's own item name gets a fresh empty PageSchema instead of a
			// lookup through the base manager.
			if (name == ItemName) {
				return new PageSchema(this);
			} else {
				return base.GetInstanceByName(name);
			}
		}

		/// <summary>
		/// Returns what the code generator needs to write the class of the schema. The default page schema has no
		/// name: its parent is named by the item name, for which <see cref="GetInstanceByName"/> answers it.
		/// </summary>
		public override SchemaCodeGeneratorResource<PageSchema> GetSchemaCodeGeneratorResource(PageSchema schema,
				System.Guid schemaId) {
			SchemaCodeGeneratorResource<PageSchema> resource = base.GetSchemaCodeGeneratorResource(schema, schemaId);
			if (string.IsNullOrEmpty(resource.ParentName)) {
				resource.ParentName = ItemName;
			}
			return resource;
		}

		public override IMetaDataSerializer GetMetaDataSerializer(UserConnection userConnection) {
			return new ProcessJsonMetaDataSerializer(userConnection, new JsonDataWriterSettings());
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// For "Home" this yields "~\Home\UserControl\HomeSchemaUserControl.ascx"; the invariant
		/// culture keeps the path independent of the current culture.
		/// </summary>
		public string GetItemUserControlPath(string name) {
			return string.Format(CultureInfo.InvariantCulture,
				@"~\{0}\UserControl\{0}SchemaUserControl.ascx", name);
		}
		#endregion
	}
}
