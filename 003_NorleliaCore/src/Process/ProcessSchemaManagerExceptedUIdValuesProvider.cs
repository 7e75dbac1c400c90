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
	public class ProcessSchemaManagerExceptedUIdValuesProvider : DesignModeSchemaManagerExceptedUIdValuesProvider
	{
		/// <summary>
		/// Gets schema manager instance
		/// </summary>
		/// <param name="userConnection">user connection</param>
		/// <param name="sourceObject">source object for implementation</param>
		/// <returns>schemaManager</returns>
		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject)
		{
			// The manager is resolved by its registered name, so the string must match exactly;
			// the returned manager's schemas are the pool from which ids are listed.
			return userConnection.GetSchemaManager("ProcessSchemaManager");
		}
	}
}
