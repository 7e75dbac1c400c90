namespace Norlelia.Reports
{
	#region Using:


	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;

	#endregion

	#region Class: ReportSchemaManager

	/// <summary>
	/// Represents report schema manager.
	/// </summary>
	public class ReportSchemaManager : SchemaManager<ReportSchema>
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportSchemaManager"/> class.
		/// </summary>
		public ReportSchemaManager() {
			// CreateReport looks up report types in this namespace, so generated classes must be
			// emitted under it.
			Namespace = "Norlelia.Configuration";
		}

		#endregion

		#region Properties: Public

		protected override string ItemTypeName {
			get { return "Report"; }
		}

		/// <summary>
		/// Returns the manager type caption.
		/// </summary>
		public override string ItemCaption {
			get { return (string)new LocalizableString("Norlelia.Core", "ReportSchemaManager.ItemCaption"); }
		}

		/// <summary>
		/// The resource manager name.
		/// </summary>
		public override string ResourceManagerName {
			get { return "Norlelia.Core"; }
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Initializes the default schema instance for the manager.
		/// </summary>
		/// <returns>Default schema instance.</returns>
		protected override ReportSchema InitializeDefSchema() {
			return new ReportSchema(this);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns report code generator.
		/// </summary>
		/// <param name="userConnection">Target user connection.</param>
		/// <returns>Report code generator.</returns>
		public override SchemaCodeGenerator<ReportSchema> GetGenerator(UserConnection userConnection) {
			// The generator writes into the same namespace that CreateReport uses to find report
			// types.
			return new ReportSchemaGenerator(userConnection, Namespace);
		}

		/// <summary>
		/// Initializes the instance of the class inherited by the
		/// <see cref="BaseSchemaManager"/> class from the configuration element.
		/// </summary>
		/// <param name="provider">The provider is initializing the instance of
		/// a class inherited by the <see cref="BaseSchemaManager"/> class.</param>
		/// <param name="configuration">The configuration element declaring the
		/// instance of a class inherited by the <see cref="BaseSchemaManager"/> class.</param>
		public override void Initialize(SchemaManagerProvider provider,
				SchemaManagerProviderConfigurationElement configuration) {
			base.Initialize(provider, configuration);
			// Items are loaded as soon as the manager is configured, and the result is kept as the
			// initialization flag.
			IsItemsInitialized = InitializeItems();
		}

		#endregion
	}

	#endregion
}
