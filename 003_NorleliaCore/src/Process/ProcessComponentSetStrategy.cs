namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessComponentSetStrategy

	/// <summary>
	/// Replaceable parts of the flow engine (the creation of process instances).
	/// </summary>
	internal class ProcessComponentSetStrategy
	{

		#region Properties: Internal

		/// <summary>
		/// Creates the process instance of a schema; null for the default.
		/// </summary>
		internal Func<UserConnection, BaseProcessSchema, ProcessComponentSet> ProcessComponentSetCreator { get; set; }

		#endregion

	}

	#endregion

}
