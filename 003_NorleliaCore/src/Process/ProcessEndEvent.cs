namespace Norlelia.Core.Process
{

	#region Class: ProcessEndEvent

	/// <summary>
	/// End event of a compiled process: the branch that reaches it ends.
	/// </summary>
	public class ProcessEndEvent : ProcessFlowElement
	{
	}

	#endregion

}
