namespace Norlelia.Core.Process
{

	#region Class: ProcessSchemaLaneSetCollection

	/// <summary>
	/// Collection of <see cref="ProcessSchemaLaneSet"/> items.
	/// </summary>
	public class ProcessSchemaLaneSetCollection : ProcessSchemaFactoryMetaItemCollection<ProcessSchemaLaneSet>
	{
	}

	#endregion

}
