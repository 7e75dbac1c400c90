namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	/// <summary>
	///  Class represents process activity strategy description.
	/// </summary>
	internal class ProcessActivityStrategy
	{

		/// <summary>
		/// Builds the writer for the given process parameters; it stays null until set.
		/// </summary>
		internal Func<IEnumerable<ProcessSchemaParameter>, DataWriter> CreateParametersDataWriter {
			get;
			set;
		}
	}
}
