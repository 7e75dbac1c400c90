namespace Norlelia.Core.Packages.Exceptions
{
	using System;
	using System.Runtime.Serialization;

	#region Class: InvalidPackageDependencyException

	/// <summary>
	/// Thrown when a package depends on a package that is missing or on itself through others.
	/// </summary>
	[Serializable]
	public class InvalidPackageDependencyException : Exception
	{

		#region Constructors: Public

		public InvalidPackageDependencyException() {
		}

		public InvalidPackageDependencyException(string message) : base(message) {
		}

		public InvalidPackageDependencyException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion

		#region Constructors: Protected

		protected InvalidPackageDependencyException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

	}

	#endregion
}
