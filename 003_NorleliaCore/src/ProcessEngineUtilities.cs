namespace Norlelia.Core {

	#region Using Directives

	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using CrmSec = Norlelia.Core.Entities;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DcmProcess;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	#endregion

	/// <summary>
	/// The utilities of the process.
	/// </summary>
	public static class ProcessEngineUtilities
	{
		/// <summary>
		/// Checks data entity with processes.
		/// </summary>
		/// <param name="entity"><see cref="CrmSec.Entity"/> object.</param>
		/// <param name="entityId">Data entity object identifier.</param>
		/// <param name="processListeners">Collection of state machines.</param>
		/// <exception cref="EntityUsedByProcessException">An exception that is thrown if
		/// the data entity object is used in processing.</exception>
		internal static void CheckEntityUsedByProcess(CrmSec.Entity entity, Guid entityId,
			Collection<ProcessListener> processListeners) {
			// A null listener collection means nothing to check, so this returns before the entity
			// argument is validated.
			if (processListeners == null) {
				return;
			}
			entity.CheckArgumentNull("entity");
			EntitySchema entitySchema = entity.Schema;
			entitySchema.CheckArgumentNull("entity.Schema");
			// Virtual schemas have no stored records, so no process can hold them.
			if (entitySchema.IsVirtual) {
				return;
			}
			// Any listener from the process schema manager blocks the entity outright, whatever
			// schema it belongs to.
			if (processListeners.Any(item => item.ManagerName == "ProcessSchemaManager")) {
				throw new EntityUsedByProcessException(processListeners);
			}
			// Listeners whose DCM schema is not found are skipped; one whose DCM schema targets a
			// different entity schema blocks the whole collection.
			foreach (ProcessListener processListener in processListeners) {
				DcmSchema processSchema = entity.UserConnection.DcmSchemaManager.FindInstanceByUId(processListener.ProcessSchemaUId);
				if (processSchema == null) {
					continue;
				}
				if (processSchema.EntitySchemaUId != entity.Schema.UId) {
					throw new EntityUsedByProcessException(processListeners);
				}
			}
		}
		/// <summary>
		/// Leaves the current resource culture unchanged when the user has no culture set.
		/// </summary>
		internal static void SpecifyCurrentCulture(UserConnection userConnection) {
			var userCulture = userConnection.CurrentUser.Culture;
			if (userCulture != null) {
				Norlelia.Common.GeneralResourceStorage.CurrentCulture = userCulture;
			}
		}

		/// <summary>
		/// Terminates the parent processes.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="processListeners">Collection of state machines.</param>
		public static void CancelParentProcess(UserConnection userConnection,
			Collection<ProcessListener> processListeners) {
			foreach (ProcessListener processListener in processListeners) {
				var processId = processListener.SysProcessDataId.ToString();
				// The listener's process data id is passed as a string; only processes that are
				// found get their parent cancelled.
				var process = userConnection.IProcessEngine.FindProcessByUId(processId, true);
				if (process != null) {
					process.GetParentProcess().CancelExecution();
				}
			}
		}
	}
}
