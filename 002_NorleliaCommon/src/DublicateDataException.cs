namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: DublicateDataException

	/// <summary>
	/// The exception that is thrown when the same data is added twice.
	/// </summary>
	[Serializable]
	public class DublicateDataException : Exception
	{

		#region Constructors: Protected

		protected DublicateDataException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public DublicateDataException(string message)
			: base(message) {
		}

		#endregion

	}

	#endregion

}
