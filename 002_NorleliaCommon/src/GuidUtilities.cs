namespace Norlelia.Common
{
	using System;

	#region Class: GuidUtilities

	/// <summary>
	/// Methods that work with identifiers.
	/// </summary>
	public static class GuidUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Returns true when <paramref name="value"/> is <see cref="Guid.Empty"/>.
		/// </summary>
		public static bool IsEmpty(this Guid value) {
			return value == Guid.Empty;
		}

		/// <summary>
		/// Returns true when <paramref name="value"/> is not <see cref="Guid.Empty"/>.
		/// </summary>
		public static bool IsNotEmpty(this Guid value) {
			return value != Guid.Empty;
		}

		/// <summary>
		/// Returns true when <paramref name="value"/> is null or <see cref="Guid.Empty"/>.
		/// </summary>
		public static bool IsNullOrEmpty(this Guid? value) {
			return value == null || value.Value == Guid.Empty;
		}

		/// <summary>
		/// Returns true when <paramref name="value"/> has no value, i.e. is <see cref="Guid.Empty"/>.
		/// </summary>
		public static bool ValueIsNullOrEmpty(this Guid value) {
			return value == Guid.Empty;
		}

		#endregion

	}

	#endregion

}
