/*
 * Rounds a decimal to a given number of places while keeping that many stored digits. It
 * multiplies by a 1 that carries the target scale, so 5m at precision 2 gives 5.00.
 */
using System;

namespace Norlelia.Common
{
	internal static class DecimalExtensions
	{
		#region Methods: Private

		private static decimal GetOneWithPrecision(int precision) {
			var power = (int)Math.Pow(10, precision);
			return new decimal(1, 0, 0, false, (byte)precision) * power;
		}

		#endregion

		#region Methods: Internal

		internal static decimal RoundWithSavedPrecision(this decimal source, int precision) {
			return decimal.Round(source * GetOneWithPrecision(precision), precision);
		}

		#endregion

	}
}
