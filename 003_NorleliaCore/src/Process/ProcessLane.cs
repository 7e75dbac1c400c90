namespace Norlelia.Core.Process
{

	#region Class: ProcessLane

	/// <summary>
	/// Run-time lane of a process: the activities in it are done by its performer.
	/// </summary>
	public class ProcessLane : ProcessFlowElement
	{
	}

	#endregion

}
