namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;

	#endregion

	#region Class: ProcessExpressionHelper

	/// <summary>
	/// Helpers for the types of the values of process formulas.
	/// </summary>
	public static class ProcessExpressionHelper
	{

		#region Fields: Private

		private static readonly HashSet<Type> _intImplicitTargets = new HashSet<Type> {
			typeof(long), typeof(float), typeof(double), typeof(decimal)
		};

		#endregion

		#region Methods: Public

		/// <summary>
		/// Whether a value of <paramref name="fromType"/> converts to <paramref name="toType"/>
		/// without loss where one of them is an integer: an integer widens to a long or a
		/// floating or decimal number.
		/// </summary>
		public static bool GetIsImplicitlyCastCompatibleTypesForInt(Type fromType, Type toType) {
			return fromType == typeof(int) && _intImplicitTargets.Contains(toType);
		}

		#endregion

	}

	#endregion

}
