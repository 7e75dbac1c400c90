namespace Norlelia.Core.Process
{

	#region Class: ProcessSchemaLaneCollection

	/// <summary>
	/// Collection of <see cref="ProcessSchemaLane"/> items.
	/// </summary>
	public class ProcessSchemaLaneCollection : ProcessSchemaFactoryMetaItemCollection<ProcessSchemaLane>
	{
	}

	#endregion

}
