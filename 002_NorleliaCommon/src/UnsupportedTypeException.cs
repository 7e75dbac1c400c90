namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: UnsupportedTypeException

	/// <summary>
	/// The exception that is thrown when a type (or a value of a type) is not supported.
	/// </summary>
	[Serializable]
	public class UnsupportedTypeException : Exception
	{

		#region Constructors: Protected

		protected UnsupportedTypeException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public UnsupportedTypeException() {
		}

		public UnsupportedTypeException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public UnsupportedTypeException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		public UnsupportedTypeException(string message, Exception innerException)
			: base(message, innerException) {
		}

		/// <summary>
		/// The message names the unsupported <paramref name="type"/>.
		/// </summary>
		public UnsupportedTypeException(Type type)
			: base(string.Format("Type \"{0}\" is not supported", type)) {
		}

		#endregion

	}

	#endregion

}
