namespace Norlelia.Core.Packages
{
	using System;
	using System.Runtime.Serialization;

	#region Class: ForeignPackageException

	/// <summary>
	/// Thrown when an element of a package of another maintainer is changed.
	/// </summary>
	[Serializable]
	public class ForeignPackageException : Exception
	{

		#region Constructors: Public

		public ForeignPackageException() {
		}

		public ForeignPackageException(string message) : base(message) {
		}

		public ForeignPackageException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion

		#region Constructors: Protected

		protected ForeignPackageException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

	}

	#endregion
}
