namespace Norlelia.Core.Process
{
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Represents specialized process process metadata 
	/// synchronizer to process schema data base objects.
	/// </summary>
	public interface IProcessMetaDataSynchronizer
	{
		/// <summary>
		/// Processes metualizer if it's not exists in data base then
		/// puts data about process to data base.
		/// </summary>
		/// <param name="process">Process schema to load metadata.</param>
		void SaveData(ProcessSchema process);

		/// <summary>
		/// Processes metadata that has to be removed from data base.
		/// </summary>
		/// <param name="process">Process schema to remove metadata.</param>
		void RemoveData(ProcessSchema process);
	}
}
