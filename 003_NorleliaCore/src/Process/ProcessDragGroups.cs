namespace Norlelia.Core.Process
{

	/// <summary>
	/// Represents drag groups of process elements.
	/// </summary>
	public static class ProcessDragGroups
	{

		/// <summary>
		/// Lane set process element name.
		/// </summary>
		public const string LaneSetGroupName = "LaneSet";

		/// <summary>
		/// Lane process element name.
		/// </summary>
		public const string LaneGroupName = "Lane";

		/// <summary>
		/// Sequence flow process element name.
		/// </summary>
		public const string SequenceFlowGroupName = "SequenceFlow";

		/// <summary>
		/// Association process element name.
		/// </summary>
		public const string AssociationGroupName = "Association";

		/// <summary>
		/// Event process element name.
		/// </summary>
		public const string EventGroupName = "Event";

		/// <summary>
		/// Boundary event process element name.
		/// </summary>
		public const string BoundaryEventGroupName = "BoundaryEvent";

		/// <summary>
		/// Boundary non interrapting event process element name.
		/// </summary>
		public const string BoundaryNonInterruptingEventGroupName = "BoundaryNonInterruptingEvent";

		/// <summary>
		/// Task process element name.
		/// </summary>
		public const string TaskGroupName = "Task";

		/// <summary>
		/// Data process element name.
		/// </summary>
		public const string DataGroupName = "Data";

		/// <summary>
		/// Gateway process element name.
		/// </summary>
		public const string GatewayGroupName = "Gateway";

		/// <summary>
		/// Group process element name.
		/// </summary>
		public const string GroupGroupName = "Group";

		/// <summary>
		/// Embedded process process element name.
		/// </summary>
		public const string SubProcessGroupName = "SubProcess";

		/// <summary>
		/// Event embedded process process element name.
		/// </summary>
		public const string EventSubProcessGroupName = "EventSubProcess";

		/// <summary>
		/// Text annotation process element name.
		/// </summary>
		public const string TextAnnotationGroupName = "TextAnnotation";
	}
}
