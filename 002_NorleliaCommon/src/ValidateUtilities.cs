namespace Norlelia.Common
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	#region Class: ValidateUtilities

	/// <summary>
	/// Checks of arguments and dependencies that throw when a check fails.
	/// </summary>
	public static class ValidateUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Throws <see cref="ArgumentNullException"/> when <paramref name="value"/> is null.
		/// </summary>
		public static void CheckArgumentNull(this object value, string paramName) {
			if (value == null) {
				throw new ArgumentNullException(paramName);
			}
		}

		/// <summary>
		/// Throws <see cref="ArgumentNullOrEmptyException"/> when <paramref name="value"/> is null or empty.
		/// </summary>
		public static void CheckArgumentNullOrEmpty(string value, string paramName) {
			if (string.IsNullOrEmpty(value)) {
				throw new ArgumentNullOrEmptyException(paramName);
			}
		}

		/// <summary>
		/// Throws <see cref="ArgumentNullOrEmptyException"/> when the collection <paramref name="value"/>
		/// is null or has no items.
		/// </summary>
		public static void CheckArgumentNullOrEmpty(IEnumerable value, string paramName) {
			if (CollectionUtilities.IsNullOrEmpty(value)) {
				throw new ArgumentNullOrEmptyException(paramName);
			}
		}

		/// <summary>
		/// Throws <see cref="ArgumentNullOrEmptyException"/> when the sequence <paramref name="value"/>
		/// is null or has no items.
		/// </summary>
		public static void CheckArgumentNullOrEmpty<T>(IEnumerable<T> value, string paramName) {
			if (CollectionUtilities.IsNullOrEmpty(value)) {
				throw new ArgumentNullOrEmptyException(paramName);
			}
		}

		/// <summary>
		/// Throws <see cref="ArgumentNullOrEmptyException"/> when <paramref name="value"/> is an empty identifier.
		/// </summary>
		public static void CheckArgumentEmpty(Guid value, string paramName) {
			if (value == Guid.Empty) {
				throw new ArgumentNullOrEmptyException(paramName);
			}
		}

		/// <summary>
		/// Throws <see cref="InvalidObjectStateException"/> when the dependency <paramref name="value"/> is null.
		/// </summary>
		public static void CheckDependencyNull(object value, string dependencyName) {
			if (value == null) {
				throw new InvalidObjectStateException(string.Format("Dependency \"{0}\" is not set", dependencyName));
			}
		}

		/// <summary>
		/// Returns the dependency <paramref name="value"/>; throws <see cref="ArgumentNullException"/>
		/// when it is null.
		/// </summary>
		public static T EnsureDependencyNotNull<T>(T value, string dependencyName) where T : class {
			CheckArgumentNull(value, dependencyName);
			return value;
		}

		#endregion

	}

	#endregion

}
