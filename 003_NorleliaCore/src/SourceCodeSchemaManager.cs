using System.IO;
using Norlelia.Common;
using Norlelia.Core.CodeGeneration;
using Norlelia.Core.Configuration;
using Norlelia.Core.DesignMode;

namespace Norlelia.Core
{
	#region Class: SourceCodeSchemaManager

	/// <summary>
	/// Represents source code schema manager.
	/// </summary>
	public class SourceCodeSchemaManager : FileSystemEnabledSchemaManager<SourceCodeSchema>
	{

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the source code schema manager class with the specified design mode factory.
		/// </summary>
		/// <param name="factory">The design mode factory.</param>
		internal SourceCodeSchemaManager(IDesignModeFactory factory) : this()
		{
			// Chains to the parameterless constructor first, so Namespace is set before the
			// factory is assigned.
			DesignModeFactory = factory;
		}

		/// <summary>
		/// Initializes a new instance of the source code schema manager class.
		/// </summary>
		public SourceCodeSchemaManager() {
			Namespace = "Norlelia.Configuration";
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Returns item type name.
		/// </summary>
		protected override string ItemTypeName {
			get { return "SourceCode"; }
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Returns item caption.
		/// </summary>
		public override string ItemCaption {
			get { return new LocalizableString("Norlelia.Core",
					"SourceCodeSchemaManager.ItemCaption"); }
		}

		#endregion

		#region Methods: Protected
		
		/// <summary>
		/// The default schema is bound to this manager.
		/// </summary>
		protected override SourceCodeSchema InitializeDefSchema() {
			return new SourceCodeSchema(this);
		}

		/// <summary>
		/// Saves the schema content.
		/// </summary>
		/// <param name="item">The schema to save.</param>
		protected override void SaveSchemaContent(ISchemaManagerItem<SourceCodeSchema> item) {
			ItemDescriptor schemaDesignItem = ItemDescriptor.GetFromSchema(item.Instance, SystemUserConnection);
			SaveCs(item, schemaDesignItem);
		}

		protected void SaveCs(ISchemaManagerItem<SourceCodeSchema> item, ItemDescriptor itemDescriptor) {
			GetSchemaContentSaver(item.PackageUId, (saver) => {
				// The body is written through the package's content saver as a .cs file content
				// stream.
				using(Stream sourceCodeStream = item.Instance.Body.ToStream()) {
					saver.SaveCs(itemDescriptor, sourceCodeStream);
				}
			});
			// The body is cleared after saving, so the in-memory schema no longer holds its
			// source; callers needing it must read it back.
			item.Instance.Body = string.Empty;
		}

		#endregion

		#region Methods: Public

		public override SchemaCodeGenerator<SourceCodeSchema> GetGenerator(UserConnection userConnection) {
			// Generated code uses this manager's namespace, "Norlelia.Configuration" by default.
			return new SourceCodeSchemaGenerator(userConnection, Namespace);
		}

		#endregion
	}

	#endregion

}
