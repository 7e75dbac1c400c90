namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	#endregion

	#region Class: ProcessSchemaNotValidException

	/// <summary>
	/// Thrown when a process schema has elements that are not valid.
	/// </summary>
	[Serializable]
	public class ProcessSchemaNotValidException : Exception
	{

		#region Constructors: Protected

		protected ProcessSchemaNotValidException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion

		#region Constructors: Public

		public ProcessSchemaNotValidException(IEnumerable<string> invalidElementNames)
			: base("The process schema has elements that are not valid: " +
				string.Join(", ", invalidElementNames ?? new string[0])) {
			InvalidElementNames = new List<string>(invalidElementNames ?? new string[0]);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Names of the elements that are not valid.
		/// </summary>
		public IList<string> InvalidElementNames { get; private set; }

		#endregion

	}

	#endregion

}
