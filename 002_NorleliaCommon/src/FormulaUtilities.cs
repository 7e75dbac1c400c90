namespace Norlelia.Common
{
    using System;

    /// <summary>
    /// Utilities for calculating formula
    /// </summary>
    public static class FormulaUtilities
    {
        #region Methods : Public : Static

        /// <summary>
        /// The return of the remainder when divisions
        /// </summary>
        /// <param name="dividend">Dividend</param>
        /// <param name="divisor">Divisor</param>
        /// <returns></returns>
        public static int Mod(int dividend, int divisor)
        {
            // The result takes the sign of the dividend, so Mod(-7, 3) is -1, not 2. A zero
            // divisor throws DivideByZeroException, and int.MinValue with -1 throws
            // OverflowException.
            return dividend % divisor;
        }

        /// <summary>
        /// The return of the remainder when divisions
        /// </summary>
        /// <param name="dividend">Dividend</param>
        /// <param name="divisor">Divisor</param>
        /// <returns></returns>
        public static long Mod(long dividend, long divisor)
        {
            // The same rules as the int overload apply: the sign follows the dividend, and a zero
            // divisor throws.
            return dividend % divisor;
        }

        /// <summary>
        /// The return of the remainder when divisions
        /// </summary>
        /// <param name="dividend">Dividend</param>
        /// <param name="divisor">Divisor</param>
        /// <returns></returns>
        public static float Mod(float dividend, float divisor)
        {
            // Floating remainder never throws. A zero divisor or an infinite dividend gives NaN,
            // and Mod(5.5f, 2f) is 1.5f.
            return dividend % divisor;
        }

        /// <summary>
        /// The return of the remainder when divisions
        /// </summary>
        /// <param name="dividend">Dividend</param>
        /// <param name="divisor">Divisor</param>
        /// <returns></returns>
        public static double Mod(double dividend, double divisor)
        {
            // The same as the float overload: a zero divisor gives NaN instead of an exception,
            // and the sign follows the dividend.
            return dividend % divisor;
        }

        /// <summary>
        /// The return of the remainder when divisions
        /// </summary>
        /// <param name="dividend">Dividend</param>
        /// <param name="divisor">Divisor</param>
        /// <returns></returns>
        public static decimal Mod(decimal dividend, decimal divisor)
        {
            // Unlike float and double, a zero decimal divisor throws DivideByZeroException.
            return dividend % divisor;
        }

        /// <summary>
        /// The return of the minimaly value between this values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static int Min(params int[] values)
        {
            // A call with no arguments gets an empty params array and is rejected here. A null
            // array reference fails on Length before this check.
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            // Seeding with the first element needs no sentinel, so the loop starts at index 1.
            int result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (result > values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The return of the minimaly value between this values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static long Min(params long[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            long result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (result > values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The return of the minimaly value between this values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static float Min(params float[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            float result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                // Once result is NaN it is never replaced, and a NaN element replaces any number
                // because every comparison with NaN is false. So any NaN in the input makes the
                // result NaN, for example Min(1, NaN, 0) is NaN. Ties also take the later element.
                if (!(result < values[i]) && !float.IsNaN(result))
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The return of the minimaly value between this values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static double Min(params double[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            double result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                // The NaN rule is the same as in the float overload: any NaN among the values
                // makes the minimum NaN.
                if (!(result < values[i]) && !double.IsNaN(result))
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The return of the minimaly value between this values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static decimal Min(params decimal[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            decimal result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                // Decimal has no NaN, so plain Math.Min is enough here.
                result = Math.Min(result, values[i]);
            }
            return result;
        }

        /// <summary>
        /// The return of the minimaly value between this values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static DateTime Min(params DateTime[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            // The comparison uses DateTime ticks only, so Kind is not taken into account.
            DateTime result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (result > values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The returns of the maximum value between the received values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static int Max(params int[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            int result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (result < values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The returns of the maximum value between the received values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static long Max(params long[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            long result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (result < values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The returns of the maximum value between the received values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static float Max(params float[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            float result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                // NaN elements are skipped here, while a NaN first element is replaced by the next
                // number because !(NaN > x) is true. So NaNs are ignored, and NaN comes back only
                // when every value is NaN. For example, Max(NaN, 2, NaN) is 2. Note that this is
                // the opposite of the Min overloads.
                if (!(result > values[i]) && !float.IsNaN(values[i]))
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The returns of the maximum value between the received values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static double Max(params double[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            double result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                // The NaN rule is the same as in the float overload: NaN is ignored unless all
                // values are NaN.
                if (!(result > values[i]) && !double.IsNaN(values[i]))
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The returns of the maximum value between the received values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static decimal Max(params decimal[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            decimal result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                // Decimal has no NaN, so plain Math.Max is enough here.
                result = Math.Max(result, values[i]);
            }
            return result;
        }

        /// <summary>
        /// The returns of the maximum value between the received values
        /// </summary>
        /// <param name="values">Values What compare</param>
        /// <exception cref="ArgumentMismatchItemsCountException">The number of array items must be more than zero</exception>
        /// <returns></returns>
        public static DateTime Max(params DateTime[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            // As in Min, only ticks are compared and Kind is not taken into account.
            DateTime result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (result < values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the arithmetic mean of the received values
        /// </summary>
        /// <param name="values">Values What calculate</param>
        /// <returns></returns>
        public static double Avg(params int[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            // Each value is divided by the count before it is added, so no total of all values is
            // ever built in the source type. For example, {6, 9} gives 3 + 4.5 = 7.5.
            double result = (double)values[0] / values.Length;
            for (int i = 1; i < values.Length; i++)
            {
                result += (double)values[i] / values.Length;
            }
            return result;
        }

        /// <summary>
        /// Returns the arithmetic mean of the received values
        /// </summary>
        /// <param name="values">Values What calculate</param>
        /// <returns></returns>
        public static double Avg(params long[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            // Converting long to double can drop low digits for magnitudes above 2^53, so very
            // large inputs give an approximate mean.
            double result = (double)values[0] / values.Length;
            for (int i = 1; i < values.Length; i++)
            {
                result += (double)values[i] / values.Length;
            }
            return result;
        }

        /// <summary>
        /// Returns the arithmetic mean of the received values
        /// </summary>
        /// <param name="values">Values What calculate</param>
        /// <returns></returns>
        public static double Avg(params double[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            // Dividing first keeps large inputs from reaching infinity through a sum. For example,
            // two values near double.MaxValue still average to a finite number.
            double result = values[0] / values.Length;
            for (int i = 1; i < values.Length; i++)
            {
                result += values[i] / values.Length;
            }
            return result;
        }

        /// <summary>
        /// Returns the arithmetic mean of the received values
        /// </summary>
        /// <param name="values">Values What calculate</param>
        /// <returns></returns>
        public static decimal Avg(params decimal[] values)
        {
            if (values.Length == 0)
            {
                throw new ArgumentMismatchItemsCountException("values");
            }

            // Dividing first lets values near decimal.MaxValue be averaged. Each quotient is
            // rounded to decimal precision, so the last digit can differ from sum divided by
            // count.
            decimal result = values[0] / values.Length;
            try
            {
                for (int i = 1; i < values.Length; i++)
                {
                    result += values[i] / values.Length;
                }
            }
            catch (OverflowException)
            {
                // If an addition still overflows, the result is clamped to the largest decimal
                // magnitude with all 96 bits set, with the sign of the partial sum so far.
                result = (result < 0)
                            ? new decimal(-1, -1, -1, true, 0)
                            : new decimal(-1, -1, -1, false, 0);
            }
            return result;
        }

        #endregion
    }
}
