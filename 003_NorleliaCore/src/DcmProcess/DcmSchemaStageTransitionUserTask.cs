namespace Norlelia.Core.DcmProcess
{
	#region Class: DcmSchemaStageTransitionUserTask

	/// <summary>
	/// Schema element for automatic moves. It has no target stage, because the next stage is
	/// computed at run time.
	/// </summary>
	internal sealed class DcmSchemaStageTransitionUserTask : DcmSchemaBaseChangeStageUserTask
	{
		#region Methods: Public

		/// <summary>
		/// Creates an element of the process.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <returns>Element of the process.</returns>
		public DcmStageTransitionUserTask CreateProcessElement(UserConnection userConnection) {
			// No NextStageId is copied here; the target comes from the stage connections.
			return new DcmStageTransitionUserTask(userConnection) {
				UId = System.Guid.NewGuid(),
				SchemaElementUId = UId,
				EntitySchemaUId = EntitySchemaUId,
				StageColumnUId = StageColumnUId,
				Name = Name
			};
		}

		#endregion
	}

	#endregion
}
