namespace Norlelia.Core
{

	#region Class: SystemValueListSchemaManager

	/// <summary>
	/// Manager of the value list schemas built into the core. It reads no schemas from the database: the
	/// schema manager provider creates it without a configuration element.
	/// </summary>
	public class SystemValueListSchemaManager : ValueListSchemaManager
	{

		#region Constructors: Public

		public SystemValueListSchemaManager() {
			Namespace = "Norlelia.Core.Configuration";
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// The core defines no stored value lists, so there are no items to load.
		/// </summary>
		protected override bool InitializeItems() {
			return true;
		}

		#endregion

	}

	#endregion

}
