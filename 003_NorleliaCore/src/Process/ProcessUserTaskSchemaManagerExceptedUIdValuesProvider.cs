using Norlelia.Core.Process.Configuration;

namespace Norlelia.Core.Process
{
	using Core;
	using Core.Factories;
	using Core.Packages;
	using Norlelia.Common;

	/// <summary>
	/// Provides all ids of the schema instances except for one or the set values. Use in ConfigurationService.GetInstanceList() method.
	/// </summary>
	public class ProcessUserTaskSchemaManagerExceptedUIdValuesProvider : DesignModeSchemaManagerExceptedUIdValuesProvider
	{
		/// <summary>
		/// Gets schema manager instance
		/// </summary>
		/// <param name="userConnection">user connection</param>
		/// <param name="sourceObject">source object for implementation</param>
		/// <returns>schemaManager</returns>
		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject)
		{
			// The schema manager is looked up by name, so this string must match the registered
			// manager name exactly; a different name yields a different manager and the wrong set
			// of ids.
			return userConnection.GetSchemaManager("ProcessUserTaskSchemaManager");
		}
	}
}
