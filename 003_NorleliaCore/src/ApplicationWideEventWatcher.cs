/*
 * Polls an application-level cache entry that holds a UTC timestamp and runs the callback each
 * time the stored timestamp moves past the last one handled. The timer fires once per arming, and
 * each check rearms it in its finally block, so checks never overlap. Dispose stops the rearming
 * by clearing the timer under the shared lock. RaiseEvent writes the current time into the entry
 * that watchers poll.
 */
using System;
using System.Threading;
using Common.Logging;
using Norlelia.Core.Store;

namespace Norlelia.Core
{
    public class ApplicationWideEventWatcher : IDisposable
	{

		#region Constructor

		public ApplicationWideEventWatcher(string eventName, TimeSpan dueTime, TimeSpan checkInterval, Action action)
		{
			if (eventName == null) {
				throw new ArgumentNullException("eventName");
			}
			if (action == null) {
				throw new ArgumentNullException("action");
			}
			_eventName = eventName;
			_checkInterval = checkInterval;
			_action = action;
			// An infinite period makes this a one-shot timer; CheckEvent schedules each later
			// check itself.
			_timer = new System.Threading.Timer(CheckEvent, null, dueTime, _infiniteTimeout);
		}

		#endregion

		#region Constants

		public const string WorkspaceChangedEventCacheItemName = "QualeTor.Events.WorkspaceChanged";
		private static readonly TimeSpan _infiniteTimeout = new TimeSpan(0, 0, 0, 0, -1);

		#endregion

		#region Fields

		private readonly string _eventName;
		private readonly TimeSpan _checkInterval;
		private readonly Action _action;
		private readonly object _syncObject = new object();
		private System.Threading.Timer _timer;
		private static readonly ILog _log = LogManager.GetLogger(typeof(ApplicationWideEventWatcher));
		private DateTime _lastValue = DateTime.MinValue;

		#endregion

		#region Methods

		private void CheckEvent(object state)
		{
			try {
				object lastValue = Store.Store.Cache[CacheLevel.Application][_eventName];
				DateTime value = lastValue == null ? DateTime.MinValue : (DateTime)lastValue;
				// A missing entry reads as MinValue and so never fires. _lastValue advances only
				// after the action returns, so an action that throws is retried on the next check.
				if (_lastValue >= value) {
					return;
				}
				_action.Invoke();
				_lastValue = value;
			} catch (ThreadAbortException) {
			} catch (Exception e) {
				_log.Error(string.Format("Error ApplicationWideEventWatcher(\"{0}\")", _eventName), e);
			} finally {
				lock (_syncObject) {
					if (_timer != null) {
						_timer.Change(_checkInterval, _infiniteTimeout);
					}
				}
			}
		}

		public static void RaiseEvent(string eventName)
		{
			Store.Store.Cache[CacheLevel.Application][eventName] = DateTime.UtcNow;
		}

		#endregion

		#region IDispose implementation

		public void Dispose()
		{
			if (_timer == null) {
				return;
			}
			lock (_syncObject) {
				_timer.Dispose();
				_timer = null;
			}
		}

		#endregion

	}
}
