namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: ItemAlreadyExistException

	/// <summary>
	/// The exception that is thrown when an item with the same key is already there.
	/// </summary>
	[Serializable]
	public class ItemAlreadyExistException : Exception
	{

		#region Constructors: Protected

		protected ItemAlreadyExistException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public ItemAlreadyExistException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public ItemAlreadyExistException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		#endregion

	}

	#endregion

}
