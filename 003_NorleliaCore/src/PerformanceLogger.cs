/*
 * Times nested operations and logs those that run at least the configured threshold in
 * milliseconds, along with their parent chain. Start pushes an entry holding a running stopwatch
 * onto a stack that flows with the current async context. It returns a shared disposer, and
 * disposing it pops the top entry and decides whether to log. The stack is immutable and held in
 * an AsyncLocal, so pushes made inside a child flow are not seen by the parent. When the execution
 * context switches, the current stack is saved so that a later slow item can log its
 * not-yet-logged ancestors first.
 */
namespace Norlelia.Core
{
	using System.Runtime.CompilerServices;
	using global::Common.Logging;
	using System;
	using System.Diagnostics;
	using System.Collections.Immutable;
	using System.Threading;
	using System.Runtime.Remoting.Messaging;

	/// <summary>
	/// Performance logger
	/// </summary>
	public static class PerformanceLogger
	{
		/// <summary>
		/// Any threshold at or below this value turns logging off.
		/// </summary>
		private const int _minThreshold = 50;
		private static readonly IDisposable _emptyLogger = new EmptyDisposer();
		private static readonly LoggingDisposer _logger = new LoggingDisposer();

		private static ILog _log;
		private static int _threshold = _minThreshold;
		private static bool _isEnabled;

		static PerformanceLogger()
		{
			Threshold = GlobalAppSettings.PerformanceLoggerThreshold;
		}

		internal static ILog Log
		{
			get => _log ?? (_log = LogManager.GetLogger(typeof(PerformanceLogger)));
			set => _log = value;
		}

		internal static int Threshold
		{
			set
			{
				// For example, a value of 200 enables logging, and only operations of 200 ms or
				// more are written; a value of 50 disables it.
				_isEnabled = value > _minThreshold;
				_threshold = value;
			}
		}

		internal static bool IsEnabled => _isEnabled;
		/// <summary>
		/// Starts logger
		/// </summary>
		/// <param name="code">Operation code</param>
		/// <param name="logDataFactory">Function for getting log data</param>
		/// <returns>Disposer</returns>
		public static IDisposable Start(string code, System.Func<object> logDataFactory)
		{
			// When disabled, nothing is pushed, so the returned disposer must not pop anything.
			if (_isEnabled)
			{
				LoggingDisposer.Enqueue(code, logDataFactory);
				// Every scope shares this instance and Dispose always pops the current top, so
				// scopes must be disposed in reverse order of Start.
				return _logger;
			}
			return _emptyLogger;
		}
		/// <summary>
		/// Starts logger
		/// </summary>
		/// <param name="code">Operation code</param>
		/// <returns>Disposer</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IDisposable Start(string code) =>
			Start(code, null);

		private struct LogMetaItem
		{
			internal LogMetaItem(Guid id, Guid parentId, string code, Stopwatch stopwatch, Func<object> dataFunction)
			{
				Id = id;
				ParentId = parentId;
				Code = code;
				Stopwatch = stopwatch;
				DataFunction = dataFunction;
			}

			internal Guid Id;
			internal string Code;
			internal Guid ParentId;
			internal Stopwatch Stopwatch;
			internal Func<object> DataFunction;
		}

		private sealed class LogItem
		{
			public Guid Id;
			public Guid ParentId;
			public long Duration;
			public string Code;
			public object Data;
		}

		private class EmptyDisposer : IDisposable
		{
			public void Dispose()
			{
				//Nop
			}
		}

		private class LoggingDisposer : IDisposable
		{
			private const string ItemsToLogContextKey = "PerformanceLogger_ItemsToLog";

			/// <summary>
			/// Id of the top entry at the last context switch; used as the parent when the local
			/// stack is empty.
			/// </summary>
			private static readonly AsyncLocal<Guid> _parentContextId = new AsyncLocal<Guid>();
			private static readonly AsyncLocal<ImmutableStack<LogMetaItem>> _logMetaItems =
				new AsyncLocal<ImmutableStack<LogMetaItem>>(OnLogMetaItemsChanged);

			private static ImmutableStack<LogMetaItem> LogMetaItems
			{
				get => _logMetaItems.Value ?? (_logMetaItems.Value = ImmutableStack<LogMetaItem>.Empty);
				set => _logMetaItems.Value = value;
			}

			private static void OnLogMetaItemsChanged(AsyncLocalValueChangedArgs<ImmutableStack<LogMetaItem>> args)
			{
				// The saved stack is only refreshed on context switches, not on ordinary pushes
				// and pops.
				if (args.ThreadContextChanged)
				{
					var value = args.CurrentValue;
					if (value != null && !value.IsEmpty)
					{
						_parentContextId.Value = value.Peek().Id;
						CallContext.SetData(ItemsToLogContextKey, value);
					}
				}
			}

			private static void Stop()
			{
				// Popping an empty ImmutableStack throws, so a Dispose without a matching Start
				// fails here.
				LogMetaItems = LogMetaItems.Pop(out LogMetaItem logMetaItem);
				Stopwatch stopwatch = logMetaItem.Stopwatch;
				stopwatch.Stop();
				long durationMs = stopwatch.ElapsedMilliseconds;
				if (durationMs >= _threshold)
				{
					var itemsToLog = CallContext.GetData(ItemsToLogContextKey);
					if (itemsToLog != null)
					{
						CallContext.FreeNamedDataSlot(ItemsToLogContextKey);
						// Logging parent items (that have not been logged yet) of the first logging stack item
						LogParentItems((ImmutableStack<LogMetaItem>)itemsToLog);
					}
					// The data factory runs only for items that are actually logged.
					var data = GetLogData(logMetaItem);
					Log.Info(new LogItem
					{
						Id = logMetaItem.Id,
						ParentId = logMetaItem.ParentId,
						Code = logMetaItem.Code,
						Data = data,
						Duration = durationMs
					});
				}
			}

			private static object GetLogData(LogMetaItem logMetaItem)
			{
				object data;
				if (logMetaItem.DataFunction != null)
				{
					try
					{
						data = logMetaItem.DataFunction.Invoke();
					}
					catch (Exception ex)
					{
						// A throwing factory is recorded as text so that logging itself does not
						// fail.
						data = new {Exception = ex.ToString()};
					}
				}
				else
				{
					data = null;
				}
				return data;
			}

			private static void LogParentItems(ImmutableStack<LogMetaItem> value)
			{
				// Enumeration goes from the top of the stack downward, and these entries carry no
				// duration or data.
				foreach (LogMetaItem logMetaItem in value)
				{
					Log.Info(new LogItem
					{
						Id = logMetaItem.Id,
						ParentId = logMetaItem.ParentId,
						Code = logMetaItem.Code
					});
				}
			}

			private static Guid GetParentId()
			{
				// If no context switch has set it, this is Guid.Empty, which marks a root item.
				Guid parentContextId = _parentContextId.Value;
				if (!LogMetaItems.IsEmpty)
				{
					parentContextId = LogMetaItems.Peek().Id;
				}
				return parentContextId;
			}

			public static void Enqueue(string code, Func<object> dataFactory)
			{
				Guid parentId = GetParentId();
				Guid newId = Guid.NewGuid();
				// Timing begins here, before the caller's work, and ends when Stop pops this
				// entry.
				var logMetaItem = new LogMetaItem(newId, parentId, code, Stopwatch.StartNew(), dataFactory);
				LogMetaItems = LogMetaItems.Push(logMetaItem);
			}

			public void Dispose()
			{
				Stop();
			}
		}
	}
}
