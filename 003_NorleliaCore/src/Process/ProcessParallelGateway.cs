namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.ObjectModel;
	using System.Linq;

	#endregion

	#region Class: ProcessParallelGateway

	/// <summary>
	/// Parallel gateway of a compiled process: it lets the process go on only when every branch
	/// that leads into it has arrived.
	/// </summary>
	public class ProcessParallelGateway : ProcessActivity
	{

		#region Fields: Private

		private Collection<string> _incomingBranchNames;

		#endregion

		#region Constructors: Public

		public ProcessParallelGateway(UserConnection userConnection, Process owner) : base(userConnection) {
			Owner = owner;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Names of the branches that have not arrived yet in the current round.
		/// </summary>
		public Collection<string> IncomingBranchNames {
			get {
				return _incomingBranchNames ??
					(_incomingBranchNames = new Collection<string>(PreviousFlowElements.ToList()));
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Whether every branch has arrived; when so, the next round waits for all of them again.
		/// </summary>
		public bool IsAllPreviousFlowElementsExecuted() {
			if (IncomingBranchNames.Count > 0) {
				return false;
			}
			_incomingBranchNames = null;
			return true;
		}

		#endregion

	}

	#endregion

}
