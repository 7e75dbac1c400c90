/*
 * Settable settings of a signal event element on top of element metadata. They cover a caption,
 * two waiting flags, an entity change type, entity and signal names and an entity schema UId. The
 * changed-column list and the filters each come paired with a Has flag.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Core.Entities;
	using Norlelia.Common;

	/// <summary>
	/// Represents process schema signal event.
	/// </summary>
	public interface IProcessSchemaSignalEvent : IProcessElementMetaInfo, IProcessParametersMetaInfo, IMetaItem
	{
		LocalizableString Caption { get; set; }

		bool WaitingRandomSignal { get; set; }

		bool WaitingEntitySignal { get; set; }

		EntityChangeType EntitySignal { get; set; }

		string Entity { get; set; }

		string Signal { get; set; }

		Guid EntitySchemaUId { get; set; }

		bool HasEntityColumnChange { get; set; }

		/// <summary>
		/// A Collection of column names here, while IProcessSignalEvent keeps changed columns as
		/// one string.
		/// </summary>
		Collection<string> EntityChangedColumns { get; set; }

		bool HasEntityFilters { get; set; }

		string EntityFilters { get; set; }
	}
}
