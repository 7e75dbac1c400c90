namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: ItemNotFoundException

	/// <summary>
	/// The exception that is thrown when a requested item is not found.
	/// </summary>
	[Serializable]
	public class ItemNotFoundException : Exception
	{

		#region Constructors: Protected

		protected ItemNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public ItemNotFoundException() {
		}

		public ItemNotFoundException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public ItemNotFoundException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		public ItemNotFoundException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
