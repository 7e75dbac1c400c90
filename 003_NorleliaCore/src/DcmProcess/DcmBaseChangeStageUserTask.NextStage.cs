namespace Norlelia.Core.DcmProcess
{
	#region Using

	using System;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: DcmBaseChangeStageUserTask

	public partial class DcmBaseChangeStageUserTask
	{

		#region Methods: Protected

		/// <summary>
		/// Returns the stage the record moves to; the base task moves it nowhere (empty), and the
		/// tasks derived from it choose the stage.
		/// </summary>
		protected virtual Guid GetNextStageId(Entity entity) {
			return Guid.Empty;
		}

		#endregion

	}

	#endregion

}
