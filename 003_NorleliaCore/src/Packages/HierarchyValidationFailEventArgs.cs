namespace Norlelia.Core.Packages
{
	using System;

	#region Class: HierarchyValidationFailEventArgs

	/// <summary>
	/// Represents event <see cref="PackageValidator"/> data.
	/// </summary>
	public class HierarchyValidationFailEventArgs : EventArgs
	{

		#region Constructors: Public

		/// <summary>
		///  Create new instance of <see cref="HierarchyValidationFailEventArgs"/>.
		/// </summary>
		/// <param name="exception">The exception that is the cause.</param>
		public HierarchyValidationFailEventArgs(Exception exception) {
			// Not null-checked; handlers receive whatever exception the hierarchy check reported,
			// and it cannot be replaced.
			Exception = exception;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the exception that is the cause.
		/// </summary>
		public Exception Exception {
			get;
			private set;
		}

		#endregion
	}

	#endregion
}
