namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: ArgumentMismatchItemsCountException

	/// <summary>
	/// The exception that is thrown when an argument holds a wrong number of items.
	/// </summary>
	[Serializable]
	public class ArgumentMismatchItemsCountException : ArgumentException
	{

		#region Constructors: Protected

		protected ArgumentMismatchItemsCountException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public ArgumentMismatchItemsCountException() {
		}

		public ArgumentMismatchItemsCountException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public ArgumentMismatchItemsCountException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		public ArgumentMismatchItemsCountException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
