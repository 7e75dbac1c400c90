/*
 * Returns the current UTC time through a delegate that defaults to DateTime.UtcNow. A fixed clock
 * can be injected instead, and it is read again on every access.
 */
using System;
using Norlelia.Common;

namespace Norlelia.Core.Configuration
{
	internal class TimeProvider
	{
		private readonly Func<DateTime> _getUtcNow = () => DateTime.UtcNow;

		internal TimeProvider() {
		}

		internal TimeProvider(Func<DateTime> getUtcNow) {
			ValidateUtilities.CheckArgumentNull(getUtcNow, nameof(getUtcNow));
			_getUtcNow = getUtcNow;
		}

		internal DateTime UtcNow => _getUtcNow();
	}
}
