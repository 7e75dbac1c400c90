namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Values of a process's parameters and of its elements' parameters at one moment.
	/// </summary>
	[Serializable]
	public class ProcessStateSnapshot
	{

		#region Constructors: Public

		public ProcessStateSnapshot(IReadOnlyDictionary<string, object> parameters,
				IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, object>> elementParameters) {
			Parameters = parameters;
			ElementParameters = elementParameters;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Process parameter values by parameter name.
		/// </summary>
		public IReadOnlyDictionary<string, object> Parameters { get; }

		/// <summary>
		/// Parameter values of each element, by element UId.
		/// </summary>
		public IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, object>> ElementParameters { get; }

		#endregion

	}
}
