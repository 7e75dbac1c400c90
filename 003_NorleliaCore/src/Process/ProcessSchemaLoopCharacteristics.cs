/*
 * Holds no data: both constructors are empty, so a copy made from a source carries nothing over.
 */
namespace Norlelia.Core.Process
{

	#region Class: ProcessSchemaLoopCharacteristics

	/// <summary>
	/// How an activity repeats.
	/// </summary>
	public class ProcessSchemaLoopCharacteristics
	{

		#region Constructors: Public

		public ProcessSchemaLoopCharacteristics() { }

		public ProcessSchemaLoopCharacteristics(ProcessSchemaLoopCharacteristics source) { }

		#endregion

	}

	#endregion

}
