namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: InvalidTypeCastException

	/// <summary>
	/// The exception that is thrown when a value cannot be cast to the type required.
	/// </summary>
	[Serializable]
	public class InvalidTypeCastException : InvalidCastException
	{

		#region Constructors: Protected

		protected InvalidTypeCastException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public InvalidTypeCastException() {
		}

		public InvalidTypeCastException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public InvalidTypeCastException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		public InvalidTypeCastException(string message, Exception innerException)
			: base(message, innerException) {
		}

		/// <summary>
		/// The message names the source and the target type of the cast.
		/// </summary>
		public InvalidTypeCastException(Type sourceType, Type targetType)
			: base(string.Format("Cannot cast type \"{0}\" to type \"{1}\"", sourceType, targetType)) {
		}

		/// <summary>
		/// The message names the value that cannot be cast to <paramref name="targetType"/>.
		/// </summary>
		public InvalidTypeCastException(string name, Type targetType)
			: base(string.Format("Cannot cast value \"{0}\" to type \"{1}\"", name, targetType)) {
		}

		#endregion

	}

	#endregion

}
