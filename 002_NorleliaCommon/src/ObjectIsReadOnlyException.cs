namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: ObjectIsReadOnlyException

	/// <summary>
	/// The exception that is thrown on an attempt to change a read-only object.
	/// </summary>
	[Serializable]
	public class ObjectIsReadOnlyException : Exception
	{

		#region Constructors: Protected

		protected ObjectIsReadOnlyException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public ObjectIsReadOnlyException() {
		}

		public ObjectIsReadOnlyException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public ObjectIsReadOnlyException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		public ObjectIsReadOnlyException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
