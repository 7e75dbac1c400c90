/*
 * Runs an action while the application shows the wait cursor and a form is disabled. A shared
 * nesting counter makes nested calls change the UI only at the outermost level. ShowMask runs the
 * action on the calling thread. DoAction runs it as a task and keeps pumping UI messages until the
 * task ends, then rethrows any failure.
 */
namespace Norlelia.Tools.Common
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using Task = System.Threading.Tasks.Task;

	/// <summary>
	/// Помогает совершить действие с установкой флага ожидания.
	/// </summary>
	public static class Waiting
	{
		#region Members

		/// <summary>
		/// Nesting depth: going from 0 turns the wait state on, and returning to 0 turns it off.
		/// </summary>
		private static int _depth;

		#region Methods

		private static void BeginAction(Form source) {
			if (_depth == 0) {
				Application.UseWaitCursor = true;
				Application.DoEvents();
				source.Enabled = false;
				Application.DoEvents();
			}
			Interlocked.Increment(ref _depth);
		}

		private static void EndAction(Form source) {
			Interlocked.Decrement(ref _depth);
			if (_depth == 0) {
				Application.UseWaitCursor = false;
				Application.DoEvents();
				source.Enabled = true;
				Application.DoEvents();
			}
		}

		public static TResult ShowMask<TResult>(this Form source, Func<TResult> action) {
			BeginAction(source);
			try {
				Application.DoEvents();
				return action.Invoke();
			} finally {
				EndAction(source);
			}
		}

		public static void DoAction(this Form source, Action action) {
			BeginAction(source);
			try {
				// The calling thread loops on DoEvents while the task runs, so the form keeps
				// processing messages.
				var task = Task.Factory.StartNew(action);
				while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted) {
					Application.DoEvents();
				}
				if (task.IsCanceled) {
					return;
				}
				if (task.IsFaulted) {
					throw task.Exception;
				}
			} catch (AggregateException e) {
				if (e.InnerExceptions.Count > 1) {
					throw e;
				}
				throw e.InnerException;
			} finally {
				EndAction(source);
			}
		}

		public static TResult DoAction<TResult>(this Form source, Func<TResult> action) {
			BeginAction(source);
			try {
				Task<TResult> task = Task.Factory.StartNew(action);
				while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted) {
					Application.DoEvents();
				}
				// A canceled task yields default(TResult), such as null or 0.
				if (task.IsCanceled) {
					return default(TResult);
				}
				if (task.IsFaulted) {
					throw task.Exception;
				}
				return task.Result;
			} catch (AggregateException e) {
				if (e.InnerExceptions.Count > 1) {
					throw e;
				}
				throw e.InnerException;
			} finally {
				EndAction(source);
			}
		}

		#endregion

		#endregion
	}
}
