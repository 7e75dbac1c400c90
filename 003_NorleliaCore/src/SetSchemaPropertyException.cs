/*
 * Exception that wraps an inner exception together with a caller-supplied message.
 */
namespace Norlelia.Core
{
	using System;

	[Serializable]
	public class SetSchemaPropertyException : Exception
	{
		public SetSchemaPropertyException(string message, Exception innerException) 
			: base(message, innerException)
		{
		}
	}
}
