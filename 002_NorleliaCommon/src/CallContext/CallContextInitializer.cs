using System;
using System.Collections.Generic;

namespace Norlelia.Common.CallContext
{
	/// <summary>
	/// Provides a mechanism to initialize and reset call context resources by registering initialization
	/// and reset actions and executing them within a scoped lifetime.
	/// </summary>
	public sealed class CallContextInitializer : ICallContextInitializer
	{
		/// <summary>
		/// When Instance is null, Run only invokes the action, with no init or reset.
		/// </summary>
		internal static ICallContextInitializer Instance { get; set; }
		private readonly IList<Action> _initActions = new List<Action>();
		private readonly IList<Action> _resetActions = new List<Action>();

		private static void CallActions(IEnumerable<Action> actions)
		{
			// Actions run in registration order. Null entries are skipped, and an action
			// registered twice runs twice.
			foreach (Action action in actions)
			{
				action?.Invoke();
			}
		}

		internal void RegisterInitAction(Action action)
		{
			_initActions.Add(action);
		}

		internal void RegisterResetAction(Action action)
		{
			_resetActions.Add(action);
		}

		/// <summary>
		/// Executes the specified action within a call context that has been initialized and automatically
		/// reset after the action completes, including when an exception occurs.
		/// </summary>
		/// <param name="action">The action to execute within the initialized and managed call context.</param>
		public static void Run(Action action)
		{
			// Reset is in finally, so reset actions run even when an init action or the action
			// itself throws. They may therefore run after a partial init.
			try
			{
				Instance?.Init();
				action();
			}
			finally 
			{
				Instance?.Reset();
			}
		}

		/// <summary>
		/// Executes the specified function within a call context that has been initialized and automatically reset after the function completes.
		/// </summary>
		/// <typeparam name="T">The type of the value returned by the function.</typeparam>
		/// <param name="action">The function to execute within the initialized and managed call context.</param>
		/// <returns>The value returned by the invoked function.</returns>
		public static T Run<T>(Func<T> action)
		{
			// Same lifetime as Run(Action): Reset still runs after the value is returned or an
			// exception escapes.
			try
			{
				Instance?.Init();
				return action();
			}
			finally
			{
				Instance?.Reset();
			}
		}

		void ICallContextInitializer.Init()
		{
			CallActions(_initActions);
		}

		void ICallContextInitializer.Reset()
		{
			CallActions(_resetActions);
		}
	}
}
