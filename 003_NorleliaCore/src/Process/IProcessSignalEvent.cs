/*
 * Settable signal event state: waiting flags, entity schema, change type, record id, changed
 * columns as a string, and filter settings.
 */
namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Core.Entities;

	public interface IProcessSignalEvent
	{
		bool WaitingRandomSignal { get; set; }

		bool WaitingEntitySignal { get; set; }
		
		Guid EntitySchemaUId { get; set; }

		EntityChangeType EntitySignal { get; set; }

		Guid RecordId { get; set; }
		
		string EntityChangedColumns { get; set; }

		bool HasEntityColumnChange { get; set; }

		bool HasEntityFilters { get; set; }

		/// <summary>
		/// Unlike every other member here, only a getter is declared.
		/// </summary>
		string EntityFilters { get; }
	}
}
