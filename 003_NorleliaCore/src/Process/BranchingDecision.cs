namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: BranchingDecision

	/// <summary>
	/// A decision (user task result) on which a branch of the process is chosen.
	/// </summary>
	public class BranchingDecision
	{

		#region Fields: Private

		private LocalizableString _caption;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Unique identifier of the decision.
		/// </summary>
		public Guid UId { get; set; }

		/// <summary>
		/// Name of the decision.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Caption of the decision.
		/// </summary>
		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = value;
			}
		}

		/// <summary>
		/// Whether the decision is chosen by default.
		/// </summary>
		public bool DefChecked { get; set; }

		#endregion

	}

	#endregion

}
