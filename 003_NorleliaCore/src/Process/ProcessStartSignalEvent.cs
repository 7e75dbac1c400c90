namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Process flow element object designed to initiate a business process. When a signal with the set name arrives,
	/// the process flow moves from the start signal event to the next flow element.
	/// </summary>
	public class ProcessStartSignalEvent : ProcessActivity, IProcessSignalEvent, IWritableProcessElement
	{

		#region Constants: Private
		
		private const string MessagePropertyName = "HR1";
		private const string EntitySchemaUIdPropertyName = "HR2";
		private const string RecordIdPropertyName = "HR3";

		#endregion
		
		#region Constructors: Public

		/// <exclude/>
		public ProcessStartSignalEvent() {}

		/// <exclude/>
		public ProcessStartSignalEvent(UserConnection userConnection) : base(userConnection) {}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the name of the signal processed by the process to initiate a new process instance.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets whether the selected entity mode is used to launch the process.
		/// </summary>
		public bool WaitingRandomSignal { get; set; }

		/// <summary>
		/// Gets or sets whether the entity launch mode is selected to launch the process,
		/// </summary>
		public bool WaitingEntitySignal { get; set; }

		/// <summary>
		/// Gets the GUID of the selected entity schema.
		/// </summary>
		public Guid EntitySchemaUId { get; set; }

		/// <summary>
		/// Gets the selected entity signal type.
		/// </summary>
		public EntityChangeType EntitySignal { get; set; }

		/// <summary>
		/// Gets the record ID.
		/// </summary>
		public virtual Guid RecordId { get; set; }

		/// <summary>
		/// Gets the changed columns of the entity.
		/// </summary>
		public string EntityChangedColumns { get; set; }

		/// <summary>
		/// Gets whether there are filters on changed columns of the entity.
		/// </summary>
		public bool HasEntityColumnChange { get; set; }

		/// <summary>
		/// Gets whether there are filters on the entity.
		/// </summary>
		public bool HasEntityFilters { get; set; }

		private string _entityFilters;
		/// <summary>
		/// Gets the filters on the entity.
		/// </summary>
		public string EntityFilters {
			// Read lazily from the owner schema's localizable resource and cached; Owner must be
			// set at first access.
			get {
				return _entityFilters ?? (_entityFilters = new LocalizableString(Owner.Schema.Storage,
					Owner.Schema.Name, "BaseElements." + Name + ".EntityFilters.Value").Value);
			}
		}

		#endregion

		#region Methods: Protected

		/// <exclude/>
		protected override void AfterInternalExecute() {
			base.AfterInternalExecute();
			// Parameters are written only in flow engine mode and after a successful execution.
			if (UseFlowEngineMode && ExecutionResult) {
				WriteProcessParameters();
			}
		}

		/// <exclude/>
		protected override void ApplyPropertiesDataValues(DataReader reader) {
			base.ApplyPropertiesDataValues(reader);
			string currentName = reader.CurrentName;
			if (currentName == MessagePropertyName) {
				Message = reader.GetStringValue();
			} else if (currentName == EntitySchemaUIdPropertyName || currentName == "EntitySchemaUId") {
				EntitySchemaUId = reader.GetGuidValue();
			} else if (currentName == RecordIdPropertyName || currentName == "RecordId") {
				RecordId = reader.GetGuidValue();
			}
		}

		/// <exclude/>
		protected override bool InternalExecute(ProcessExecutingContext context) {
			base.InternalExecute(context);
			// Marks the owner so later steps know the run came from a signal.
			Owner.IsProcessExecutedBySignal = true;
			return true;
		}

		#endregion

		#region Methods: Public

		/// <exclude/>
		public override bool Execute(ProcessExecutingContext context) {
			base.Execute(context);
			// The owner continues queued processing after this element runs.
			Owner.ProcessQueue(context);
			return true;
		}

		/// <summary>
		/// Writes the flow element read-write properties to the data container.
		/// </summary>
		/// <param name="writer">Data container.</param>
		public override void WritePropertiesData(DataWriter writer, bool writeFlowElements = true) {
			writer.WriteStartObject(Name);
			base.WritePropertiesData(writer, writeFlowElements);
			writer.WriteValue(MessagePropertyName, Message, string.Empty);
			// These two are written under full names, while Message uses its short key.
			writer.WriteValue("EntitySchemaUId", EntitySchemaUId, Guid.Empty);
			writer.WriteValue("RecordId", RecordId, Guid.Empty);
			writer.WriteFinishObject();
		}

		/// <exclude/>
		public void WritePropertiesDataToOwner(DataWriter writer) {
			WritePropertiesData(writer);
		}

		#endregion

	}
}
