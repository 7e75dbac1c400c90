namespace Norlelia.Core
{
	using System;
	using System.Collections.ObjectModel;

	/// <summary>
	/// Provides methods that have to work with combined schemas.
	/// </summary>
	public interface ICombinedSchemaGenerator
	{
		/// <summary>
		/// Should be run before a selection of portion of data of combined schemas body.
		/// </summary>
		/// <param name="needRefresh">Flag for forced updating of information about combined schemas sources.</param>
		void RegenerateIncludeDependencySources(bool needRefresh = false);
		/// <summary>
		/// Should be run before a selection of portion of data of combined schemas descriptors.
		/// </summary>
		void RegenerateCombinedSchemaDescriptors();
	}

	/// <summary>
	/// Persists combined client schema sources and descriptors, and reads them back.
	/// </summary>
	internal interface ICombinedSourceSchemaProvider
	{
		/// <summary>
		/// Saves combined schema descriptors to the data storage.
		/// </summary>
		/// <param name="userConnection">User connection override for save execution.</param>
		/// <param name="schemaId">Identifier of combined schema to save.</param>
		void SaveCombinedSchemaDescriptors(UserConnection userConnection, Guid schemaId);

		/// <summary>
		/// Saves combined schema source to the data storage.
		/// </summary>
		/// <param name="userConnection">User connection override for save execution.</param>
		/// <param name="schema">Combined schema to save.</param>
		void SaveCombinedSchemaSource(UserConnection userConnection, ClientUnitSchema schema);

		/// <summary>
		/// Reads combined schemas from the data storage.
		/// </summary>
		/// <param name="userConnection">User connection override for save execution.</param>
		/// <returns>Collection of reading combined schemas.</returns>
		Collection<CombinedSourceSchemaDataItem> GetCombinedSchemas(UserConnection userConnection);
	}
	
	/// <summary>
	/// Serves combined schema bodies and their hashes for each culture; ReloadData must run before
	/// data is selected.
	/// </summary>
	internal interface IIncludeDependencySourcesManager
	{
		/// <summary>
		/// Should be run before a selection of portion of data of combined schemas.
		/// </summary>
		void ReloadData();

		/// <summary>
		/// Returns schema body for combined client unit schema.
		/// </summary>
		/// <param name="schemaUId">Combined schema's identifier.</param>
		/// <returns>Returns schema body for combined client unit schema.</returns>
		string GetSchemaBody(Guid schemaUId, string cultureName);

		/// <summary>
		/// Returns hash for combined schema body for combined client unit schema.
		/// </summary>
		/// <param name="schemaUId">Combined schema's identifier.</param>
		/// <param name="cultureName">Culture name.</param>
		/// <returns>Returns hash for combined schema body for combined client unit schema.</returns>
		string GetSchemaHash(Guid schemaUId, string cultureName);
	}
}
