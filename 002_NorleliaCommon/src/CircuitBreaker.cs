/*
 * Detects an id that is checked a second time. Every checked id is remembered for the lifetime of
 * the instance, and when an id repeats, the error is logged and an exception is thrown.
 */
using System;
using System.Collections.Generic;
using Common.Logging;

namespace Norlelia.Common
{
    internal class CircuitBreaker<TItem, TItemId>
    {
        private readonly Func<TItem, IEnumerable<TItemId>, string> _getErrorMessage;
        private readonly IList<TItemId> _circuitBreakerCollection;
        private readonly ILog _logger;

        public CircuitBreaker(Func<TItem, IEnumerable<TItemId>, string> getErrorMessage)
        {
            ValidateUtilities.CheckDependencyNull(getErrorMessage, nameof(getErrorMessage));
            _getErrorMessage = getErrorMessage;
            _circuitBreakerCollection = new List<TItemId>();
            _logger = LogManager.GetLogger("Error");
        }

        public void Check(TItem item, TItemId itemId)
        {
            if (_circuitBreakerCollection.Contains(itemId))
            {
                // The repeated id is appended before the message is built. For ids A, B, A, the
                // message function receives the list A, B, A, which ends with the offending id.
                _circuitBreakerCollection.Add(itemId);
                var message = _getErrorMessage(item, _circuitBreakerCollection);
                _logger.Error(message);
                throw new InvalidOperationException(message);
            }

            _circuitBreakerCollection.Add(itemId);
        }
    }
}
