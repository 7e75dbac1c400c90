/*
 * Manages the web service schemas: its items are typed as "Service", and its default schema is a
 * ServiceSchema bound to this manager.
 */
namespace Norlelia.Services
{
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: ServiceSchemaManager

	/// <summary>
	/// Manager of the web service schemas.
	/// </summary>
	public class ServiceSchemaManager : SchemaManager<ServiceSchema>
	{

		#region Properties: Protected

		protected override string ItemTypeName {
			get {
				return "Service";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// The new schema keeps this manager and later resolves its parent UId through it.
		/// </summary>
		protected override ServiceSchema InitializeDefSchema() {
			return new ServiceSchema(this);
		}

		#endregion

	}

	#endregion

}
