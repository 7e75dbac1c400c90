/*
 * Holds the schema id, start element id and record id that a runner reads. Clone copies all three
 * Guid values into a new instance, so changing the copy leaves the source unchanged.
 */
namespace Norlelia.Core.Process
{

	using System;

	#region Class: ProcessRunnerSettings

	/// <summary>
	/// Process execution parameters.
	/// </summary>
	internal class ProcessRunnerSettings : ICloneable
	{
		#region Properties: Internal

		internal Guid SchemaId {
			get;
			set;
		}

		internal Guid SchemaElementUId {
			get;
			set;
		}

		internal Guid EntityId {
			get;
			set;
		}

		#endregion

		#region Constructors: Private

		private ProcessRunnerSettings(ProcessRunnerSettings source) {
			SchemaId = source.SchemaId;
			SchemaElementUId = source.SchemaElementUId;
			EntityId = source.EntityId;
		}

		#endregion
		
		#region Constructors: Internal

		internal ProcessRunnerSettings() { }

		#endregion
		
		#region Methods : Public

		public object Clone() {
			return new ProcessRunnerSettings(this);
		}

		#endregion

	}

	#endregion
}
