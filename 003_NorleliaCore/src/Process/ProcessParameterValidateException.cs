/*
 * Reports an invalid parameter value of a process schema; the protected constructor rebuilds the
 * exception from SerializationInfo, which the Serializable attribute relies on when the exception
 * is serialized.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	#endregion

	#region Class: ProcessParameterValidateException

	/// <summary>
	/// Thrown when a parameter value of a process schema is not valid.
	/// </summary>
	[Serializable]
	public class ProcessParameterValidateException : Exception
	{

		#region Constructors: Protected

		protected ProcessParameterValidateException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion

		#region Constructors: Public

		public ProcessParameterValidateException(string message) : base(message) { }

		public ProcessParameterValidateException(string message, Exception innerException)
			: base(message, innerException) { }

		#endregion

	}

	#endregion

}
