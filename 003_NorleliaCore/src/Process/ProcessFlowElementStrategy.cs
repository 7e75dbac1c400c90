/*
 * Holds a settable delegate that supplies the database executor used by process flow elements.
 */
using System;
using Norlelia.Core.DB;

namespace Norlelia.Core.Process
{
	#region Class: ProcessFlowElementStrategy

	internal class ProcessFlowElementStrategy
	{
		#region Properties: Internal

		internal Func<DBExecutor> GetDBExecutor { get; set; }

		#endregion

	}

	#endregion

}
