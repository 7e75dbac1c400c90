namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Choice branch display criterion object.
	/// </summary>
	public class XorCondition
	{

		#region Constructors: Public

		/// <summary>
		/// Relates the upstream element and its completion result to the element to run next.
		/// </summary>
		public XorCondition() {}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The unique identifier of the exclusive gateway upstream object.
		/// </summary>
		public Guid IfCompletedFlowElementUId { get; set; }

		/// <summary>
		/// The mode in which the previous flow element is completed.
		/// </summary>
		public Guid CompletedWithResultUId { get; set; }

		/// <summary>
		/// The identifier of the flow element, which is to be executed when the specified conditions are met.
		/// </summary>
		public Guid ThenExecuteFlowElementUId { get; set; }

		#endregion
	}
}
