namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Common;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#region Class: DcmStageTransitionUserTask

	/// <summary>
	/// Represents the ent of status transfer single user task.
	/// </summary>
	internal class DcmStageTransitionUserTask : DcmBaseChangeStageUserTask
	{
		#region Constructors: Public

		/// <summary>
		/// Task that advances the record along the stage connections to the next non-alternative
		/// stage.
		/// </summary>
		public DcmStageTransitionUserTask(UserConnection userConnection)
			: base(userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
		}

		#endregion

		#region Methods: Private
		
		/// <summary>
		/// Returns the next phase. Returns records that are not subject to automatic transition type.
		/// </summary>
		/// <param name="previouStageRecordId">The Previous status record id.</param>
		/// <returns>The Next DCM-process status.</returns>
		private DcmSchemaStage GetNextStage(Guid previouStageRecordId) {
			// Skips every stage whose CanSkipAutoTransition is true, recursing until it reaches a
			// stage that cannot be skipped.
			DcmSchemaStage stage = Stages.Find(item => item.StageRecordId == previouStageRecordId);
			// First() throws when the stage has no forward, non-alternative connection, so the
			// last stage cannot be advanced from.
			var targetGuid = GetNextConnections(stage).First().Target;
			var nextStage = Stages.GetByUId(targetGuid);
			if (nextStage.CanSkipAutoTransition()) {
				// Recursion depth grows with the number of stages skipped in a row. Forward-only
				// ordering keeps this from looping.
				return GetNextStage(nextStage.StageRecordId);
			}
			return nextStage;
		}
		
		/// <summary>
		/// Retrieves the sequence transitions.
		/// </summary>
		/// <param name="stage">The Status DCM-process.</param>
		/// <returns>Sequence transitions.</returns>
		private IEnumerable<DcmSchemaStageConnection> GetNextConnections(DcmSchemaStage stage) {
			// Only connections that leave this stage and lead to a later, non-alternative stage
			// are kept. They are ordered nearest first.
			List<DcmSchemaStageConnection> connections = DcmSchema.StageConnections.Connections;
			int position = Stages.IndexOf(stage);
			IEnumerable<DcmSchemaStageConnection> guidConnections = connections
				.Where(item => {
					if (item.Source.Equals(stage.UId)) {
						DcmSchemaStage nextStage = Stages.GetByUId(item.Target);
						// Connections that point backward or to an alternative stage are dropped,
						// which keeps automatic transitions moving forward only.
						return Stages.IndexOf(nextStage) > position && !nextStage.IsAlternative;
					}
					return false;
				})
				.OrderBy(item => {
					DcmSchemaStage nextStage = Stages.GetByUId(item.Target);
					return Stages.IndexOf(nextStage);
				});
			return guidConnections;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns the next status ID of the specified entity.
		/// </summary>
		/// <param name="entity">The specified entity.</param>
		/// <returns>The next status ID of the specified entity.</returns>
		protected override Guid GetNextStageId(Entity entity) {
			// Reads the record's current stage. The target is derived from that stage, never from
			// a preset value.
			EntitySchemaColumn stageColumn = entity.Schema.Columns.GetByUId(StageColumnUId);
			Guid stageId = entity.GetTypedColumnValue<Guid>(stageColumn);
			DcmSchemaStage schemaStage = GetNextStage(stageId);
			return schemaStage.StageRecordId;
		}

		#endregion
	}

	#endregion
}
