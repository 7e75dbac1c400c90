namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Common;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#region Class: DcmChangeStageUserTask

	/// <summary>
	/// Represents the entity of Change status single user task.
	/// </summary>
	public sealed class DcmChangeStageUserTask : DcmBaseChangeStageUserTask
	{
		#region Constructors: Public

		/// <summary>
		/// Creates the task that moves the owner's record to NextStageId, subject to the
		/// required-step check in GetNextStageId.
		/// </summary>
		public DcmChangeStageUserTask(UserConnection userConnection)
			: base(userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Stage record ID the record is moved to. Copied from the schema element when the process
		/// element is created.
		/// </summary>
		public Guid NextStageId {
			get;
			set;
		}

		#endregion

		#region Methods: Private
		
		/// <summary>
		/// Checks the required uncompleted elements in the specified phase.
		/// </summary>
		/// <param name="stageId">Status ID.</param>
		/// <returns>True if there are uncompleted required elements in the phase; in all other cases - false.</returns>
		private bool HasStageRequiredElements(Guid stageId) {
			// When no stage has this record ID, Find returns null and there are no required
			// elements to check.
			DcmSchemaStage stage = DcmSchema.Stages.Find(item => item.StageRecordId == stageId);
			if (stage == null) {
				return false;
			}
			IEnumerable<string> elements = DcmEntityUtilities.GetRequiredUncompletedElements(stage, Owner);
			// True as soon as one required element of the stage is still running, in error or
			// inactive in the owning process.
			return elements.Any();
		}

		/// <summary>
		/// Retuns the Status ID for the specified record.
		/// </summary>
		/// <param name="entity">The specified record.</param>
		/// <returns>Status ID for the specified record.</returns>
		private Guid GetEntityStageId(Entity entity) {
			// The stage column is located by StageColumnUId, so that value has to name a column of
			// the entity's schema.
			EntitySchemaColumn stageColumn = entity.Schema.Columns.GetByUId(StageColumnUId);
			Guid stageId = entity.GetTypedColumnValue<Guid>(stageColumn);
			return stageId;
		}

		/// <summary>
		/// Returns the position of the specified phase in DCM-process system status sequence.
		/// </summary>
		/// <param name="stageId">Phase ID.</param>
		/// <returns>Position of the specified phase in DCM-process system status sequence.</returns>
		private int GetStageIndex(Guid stageId) {
			// When no stage matches, IndexOf(null) yields -1, so an unknown stage sorts before
			// every known stage.
			DcmSchemaStage stage = DcmSchema.Stages.Find(item => item.StageRecordId == stageId);
			return DcmSchema.Stages.IndexOf(stage);
		}

		#endregion
		
		#region Methods: Protected

		/// <summary>
		/// Returns Guid.Empty to refuse the move. The move is refused when the record is already at
		/// NextStageId, or when it would go forward while the current stage still has required
		/// elements left unfinished. A move back to an earlier stage is never blocked by unfinished
		/// elements.
		/// </summary>
		protected override Guid GetNextStageId(Entity entity) {
			var stageId = GetEntityStageId(entity);
			// Example: current index 3 and target index 1 gives 1 < 3, so the move back is allowed
			// at once. With a target index of 5, the move is allowed only when stage 3 has no
			// required elements left unfinished.
			if (stageId != NextStageId && (this.GetStageIndex(NextStageId) < this.GetStageIndex(stageId)
				|| !HasStageRequiredElements(stageId))) {
				return NextStageId;
			}
			return Guid.Empty;
		}

		#endregion
	}

	#endregion
}
