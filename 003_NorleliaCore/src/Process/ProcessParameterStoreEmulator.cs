namespace Norlelia.Core.Process
{
	using System;

	#region Class: ProcessParameterStoreEmulator

	/// <exclude/> 
	[Obsolete("7.10.1 | Class is not in use and will be removed. Use ProcessParameterMemoryStore instead")]
	public class ProcessParameterStoreEmulator : ProcessParameterMemoryStore
	{
		// Do nothing
	}

	#endregion
}
