namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: DataTypeMismatchException

	/// <summary>
	/// The exception that is thrown when a value has another data type than its target needs.
	/// </summary>
	[Serializable]
	public class DataTypeMismatchException : Exception
	{

		#region Constructors: Protected

		protected DataTypeMismatchException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// The message names the value <paramref name="valueName"/>, the type it must have and the type it has.
		/// </summary>
		public DataTypeMismatchException(string valueName, Type expectedType, Type actualType)
			: base(string.Format("Value of '{0}' must be of type '{1}', but is of type '{2}'.", valueName,
				expectedType, actualType)) {
		}

		#endregion

	}

	#endregion

}
