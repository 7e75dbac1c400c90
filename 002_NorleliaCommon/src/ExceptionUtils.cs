/*
 * Joins an exception's messages into one string, separated by "; " by default. A plain exception
 * gives its own message followed by each InnerException message, so an exception "a" wrapping "b"
 * yields "a; b". A null exception gives an empty string. A non-empty AggregateException is
 * flattened first, and its own message is left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norlelia.Common
{

	public static class ExceptionUtils
	{
		private static IEnumerable<string> GetInnerExceptionMessages(Exception ex)
		{
			yield return ex?.Message ?? string.Empty;

			while (ex?.InnerException != null) {
				ex = ex.InnerException;
				yield return ex.Message;
			}
		}

		private static IEnumerable<string> GetAggregateExceptionMessages(AggregateException ex) {
			ex = ex.Flatten();
			foreach (Exception exception in ex.InnerExceptions) {
				if (exception.InnerException != null) {
					foreach (string message in GetInnerExceptionMessages(exception)) {
						yield return message;
					}
					continue;
				}
				yield return exception.Message;
			}
		}

		public static string GetFullMessage(this Exception source, string separator = "; ") {
			string fullErrorMessage = string.Join(separator, source is AggregateException aggEx && aggEx.InnerExceptions.Any()
				? GetAggregateExceptionMessages(aggEx)
				: GetInnerExceptionMessages(source));
			return fullErrorMessage;
		}
	}
}
