/*
 * Process user task that moves a record to another stage. It builds an entity from the schema
 * given by EntitySchemaUId, loads the row identified by RecordId, gets a next stage id from
 * GetNextStageId and writes it into the column identified by StageColumnUId. Stages and
 * connections come from the owning process schema.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	public partial class DcmBaseChangeStageUserTask : ProcessUserTask
	{
		public DcmBaseChangeStageUserTask(UserConnection userConnection)
			: base(userConnection)
		{
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
		}

		#region Properties : Protected

		protected DcmSchema DcmSchema
		{
			get
			{
				// The explicit cast throws InvalidCastException if the owner's schema is not a
				// DcmSchema.
				return (DcmSchema) Owner.Schema;
			}
		}

		protected BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaStage> Stages {
			get {
				return DcmSchema.Stages;
			}
		}

		protected List<DcmSchemaStageConnection> Connections {
			get {
				return DcmSchema.StageConnections.Connections;
			}
		}

		#endregion

		#region Properties : Public

		public Guid RecordId { get; set; }

		public Guid EntitySchemaUId { get; set; }

		public Guid StageColumnUId { get; set; }

		#endregion

		protected override bool InternalExecute(ProcessExecutingContext context){
			base.InternalExecute(context);
			Entity entity = UserConnection.EntitySchemaManager.GetInstanceByUId(EntitySchemaUId).CreateEntity(UserConnection);
			// The record is read from the database before the next stage is picked from it.
			entity.FetchFromDB(RecordId, true);
			Guid nextStageId = GetNextStageId(entity);
			// An empty id leaves the record unchanged, and the task still returns true.
			if (GuidUtilities.IsNotEmpty(nextStageId)) {
				EntitySchemaColumn stageColumn = entity.Schema.Columns.GetByUId(StageColumnUId);
				entity.SetColumnValue(stageColumn, nextStageId);
				// The result of Save becomes the result of the task.
				return entity.Save(true, true);
			}
			return true;
		}

		#region Methods : Protected

		protected override void ApplyPropertiesDataValues(DataReader reader) {
			string propertyName = reader.CurrentName;
			// RecordId is read here directly; any other property name falls through to the base
			// reader.
			if (propertyName == "RecordId") {
				RecordId = reader.GetGuidValue();
				return;
			}
			base.ApplyPropertiesDataValues(reader);
		}

		#endregion
	}
}
