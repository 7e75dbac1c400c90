/*
 * Describes a process intermediate event that waits for either a named signal or a change to an
 * entity record, optionally limited to certain columns and to records matching a filter. Its
 * settings are saved by WriteMetaData and read back one key at a time by ApplyMetaDataValue, using
 * the same constant keys. Every constructor calls Initialize, so each instance gets the "ICS" BPMN
 * element name. InitializeSchemaParameters adds a Guid result parameter for the record id. Clone
 * goes through the copy constructor, which gives the copy its own list of changed columns.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: ProcessSchemaIntermediateCatchSignalEvent

	/// <summary>
	/// Intermediate event: the process waits here until a signal (a named signal or a change of
	/// an entity record) comes.
	/// </summary>
	[MetaType("{E4D6B5B2-1F3A-4B4E-9B0C-2C7B1E9D7F11}")]
	public class ProcessSchemaIntermediateCatchSignalEvent : ProcessSchemaIntermediateCatchEvent,
		IProcessSchemaSignalEvent
	{

		#region Constants: Private

		/// <summary>
		/// Metadata keys shared by WriteMetaData and ApplyMetaDataValue. If one key is changed on
		/// one side only, that value is no longer read back.
		/// </summary>
		private const string SignalMetaPropertyName = "DZ1";
		private const string WaitingRandomSignalMetaPropertyName = "DZ2";
		private const string WaitingEntitySignalMetaPropertyName = "DZ3";
		private const string EntitySchemaUIdMetaPropertyName = "DZ4";
		private const string EntitySignalMetaPropertyName = "DZ5";
		private const string HasEntityFiltersMetaPropertyName = "DZ8";
		private const string HasEntityColumnChangeMetaPropertyName = "DZ11";
		private const string EntityChangedColumnsMetaPropertyName = "DZ12";
		private const string EntityFiltersMetaPropertyName = "DZ13";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Holds null until the getter first reads it. The getter then replaces null with an empty
		/// collection.
		/// </summary>
		private Collection<string> _entityChangedColumns;

		/// <summary>
		/// Fixed UId, so AddParameterIfNotExists finds the same record id parameter each time the
		/// parameters are initialized.
		/// </summary>
		private readonly Guid _recordIdParameterUId = Guid.Parse("4D1B6F6E-2E0B-4C55-9A4B-8F1E5C0B7A21");

		#endregion

		#region Constructors: Public

		public ProcessSchemaIntermediateCatchSignalEvent() {
			Initialize();
		}

		public ProcessSchemaIntermediateCatchSignalEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaIntermediateCatchSignalEvent(ProcessSchemaIntermediateCatchSignalEvent source)
				: base(source) {
			// Initialize runs before the copying, so the copy also gets the "ICS" element name.
			Initialize();
			WaitingRandomSignal = source.WaitingRandomSignal;
			WaitingEntitySignal = source.WaitingEntitySignal;
			EntitySignal = source.EntitySignal;
			Entity = source.Entity;
			EntitySchemaUId = source.EntitySchemaUId;
			HasEntityColumnChange = source.HasEntityColumnChange;
			// Copies the items into a new collection. Adding or removing columns on the clone then
			// leaves the source unchanged.
			EntityChangedColumns = new Collection<string>(new List<string>(source.EntityChangedColumns));
			HasEntityFilters = source.HasEntityFilters;
			EntityFilters = source.EntityFilters;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the signal the event waits for.
		/// </summary>
		public string Signal {
			get {
				// Stores the signal name in Message, so Signal and Message always read the same
				// value.
				return Message;
			}
			set {
				Message = value;
			}
		}

		/// <summary>
		/// True when the event waits for a named signal.
		/// </summary>
		public bool WaitingRandomSignal { get; set; }

		/// <summary>
		/// True when the event waits for a change of an entity record.
		/// </summary>
		public bool WaitingEntitySignal { get; set; }

		/// <summary>
		/// Kind of record change the event waits for.
		/// </summary>
		public EntityChangeType EntitySignal { get; set; }

		/// <summary>
		/// Name of the entity the event waits for.
		/// </summary>
		public string Entity { get; set; }

		/// <summary>
		/// True when only changes of <see cref="EntityChangedColumns"/> count.
		/// </summary>
		public bool HasEntityColumnChange { get; set; }

		/// <summary>
		/// Columns whose change the event waits for.
		/// </summary>
		public Collection<string> EntityChangedColumns {
			get {
				// Never returns null. A null that was set is replaced by an empty collection on
				// the next read.
				return _entityChangedColumns ?? (_entityChangedColumns = new Collection<string>());
			}
			set {
				_entityChangedColumns = value;
			}
		}

		/// <summary>
		/// True when the changed record must match <see cref="EntityFilters"/>.
		/// </summary>
		public bool HasEntityFilters { get; set; }

		/// <summary>
		/// Serialized filters the changed record must match.
		/// </summary>
		public string EntityFilters { get; set; }

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "ICS";
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeSchemaParameters(ProcessSchemaParameterCollection parameters) {
			base.InitializeSchemaParameters(parameters);
			// The Caption and IsResult lines below run whether the parameter was just added or
			// already existed. This keeps an existing parameter marked as a result.
			ProcessSchemaParameter recordIdParameter = AddParameterIfNotExists(parameters, _recordIdParameterUId,
				RecordIdParameterName, DataValueType.GuidDataValueTypeUId);
			recordIdParameter.Caption = GetCaptionRecordIdParameter();
			recordIdParameter.IsResult = true;
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own keys first. Keys that match no case here are ignored.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case SignalMetaPropertyName:
					Signal = reader.GetStringValue();
					break;
				case WaitingRandomSignalMetaPropertyName:
					WaitingRandomSignal = reader.GetBoolValue();
					break;
				case WaitingEntitySignalMetaPropertyName:
					WaitingEntitySignal = reader.GetBoolValue();
					break;
				case EntitySchemaUIdMetaPropertyName:
					EntitySchemaUId = reader.GetGuidValue();
					break;
				case EntitySignalMetaPropertyName:
					// The stored integer is cast straight to EntityChangeType.
					EntitySignal = (EntityChangeType)reader.GetIntValue();
					break;
				case HasEntityFiltersMetaPropertyName:
					HasEntityFilters = reader.GetBoolValue();
					break;
				case HasEntityColumnChangeMetaPropertyName:
					HasEntityColumnChange = reader.GetBoolValue();
					break;
				case EntityChangedColumnsMetaPropertyName:
					// Replaces the whole collection rather than adding to it. If the reader
					// returns null, the lazy getter later gives an empty collection.
					EntityChangedColumns = reader.GetSerializableObjectValue<Collection<string>>();
					break;
				case EntityFiltersMetaPropertyName:
					EntityFilters = reader.GetStringValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each call passes the property's default value as the third argument, for example an
			// empty string for Signal and false for the flags.
			writer.WriteValue(SignalMetaPropertyName, Signal, string.Empty);
			writer.WriteValue(WaitingRandomSignalMetaPropertyName, WaitingRandomSignal, false);
			writer.WriteValue(WaitingEntitySignalMetaPropertyName, WaitingEntitySignal, false);
			writer.WriteValue(EntitySchemaUIdMetaPropertyName, EntitySchemaUId, Guid.Empty);
			writer.WriteValue(EntitySignalMetaPropertyName, EntitySignal, EntityChangeType.None);
			writer.WriteValue(HasEntityFiltersMetaPropertyName, HasEntityFilters, false);
			writer.WriteValue(HasEntityColumnChangeMetaPropertyName, HasEntityColumnChange, false);
			// An empty column list is not written. When it is read back, the key is absent, so the
			// getter's lazy empty collection gives the same empty result.
			if (EntityChangedColumns.Count > 0) {
				writer.WriteSerializableObjectValue(EntityChangedColumnsMetaPropertyName, EntityChangedColumns, null);
			}
			writer.WriteValue(EntityFiltersMetaPropertyName, EntityFilters, string.Empty);
		}

		public override object Clone() {
			// Uses the copy constructor, so the clone gets its own changed-columns list.
			return new ProcessSchemaIntermediateCatchSignalEvent(this);
		}

		#endregion

	}

	#endregion

}
