namespace Norlelia.Services
{
	using Norlelia.Core;

	#region Class: ServiceSchemaManagerExtension

	public static class ServiceSchemaManagerExtension
	{

		#region Methods: Public

		/// <summary>
		/// Returns the manager of the web service schemas ("ServiceSchemaManager" of the schema managers).
		/// </summary>
		public static ServiceSchemaManager GetServiceSchemaManager(this UserConnection userConnection) {
			return (ServiceSchemaManager)userConnection.GetSchemaManager("ServiceSchemaManager");
		}

		#endregion

	}

	#endregion

}
