/*
 * Keeps a form disabled under a wait cursor while work runs, either on the UI thread (ShowMask) or
 * on a pool thread while the UI thread pumps messages (DoAction). A shared depth counter lets
 * calls nest: only the outermost begin changes the UI, and only the return to zero restores it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
	public static class Waiting
	{
		private static int _depth;

		private static void BeginAction(Form source)
		{
			// Example: a DoAction inside ShowMask moves the depth 0→1 (disable), 1→2, 2→1, then
			// 1→0 (re-enable).
			if (_depth == 0)
			{
				Application.UseWaitCursor = true;
				Application.DoEvents();
				source.Enabled = false;
				Application.DoEvents();
			}
			Interlocked.Increment(ref _depth);
		}
		private static void EndAction(Form source)
		{
			Interlocked.Decrement(ref _depth);
			if (_depth == 0)
			{
				Application.UseWaitCursor = false;
				Application.DoEvents();
				source.Enabled = true;
				Application.DoEvents();
			}
		}

		public static TResult ShowMask<TResult>(this Form source, Func<TResult> action)
		{
			BeginAction(source);
			try
			{
				Application.DoEvents();
				return action();
			}
			finally
			{
				EndAction(source);
			}
		}


		public static void DoAction(this Form source, Action action)
		{
			BeginAction(source);
			try
			{
				var task = Task.Factory.StartNew(action);
				// The UI thread spins on DoEvents until the task ends, keeping the window painted
				// while the form stays disabled.
				while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
				{
					Application.DoEvents();
				}
				if (task.IsCanceled)
				{
					return;
				}
				if (task.IsFaulted)
				{
					throw task.Exception;
				}
			}
			catch (AggregateException ex)
			{
				// A single inner exception is rethrown unwrapped, so callers see its original
				// type; several are rethrown as the aggregate.
				if (ex.InnerExceptions.Count > 1)
				{
					throw ex;
				}
				throw ex.InnerException;
			}
			finally
			{
				EndAction(source);
			}
		}


		public static TResult DoAction<TResult>(this Form source, Func<TResult> action)
		{
			BeginAction(source);
			try
			{
				var task = Task.Factory.StartNew(action);
				while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
				{
					Application.DoEvents();
				}
				if (task.IsCanceled)
				{
					// A canceled task yields the type's default value rather than an exception.
					return default(TResult);
				}
				if (task.IsFaulted)
				{
					throw task.Exception;
				}
				return task.Result;
			}
			catch (AggregateException ex)
			{
				if (ex.InnerExceptions.Count > 1)
				{
					throw ex;
				}
				throw ex.InnerException;
			}
			finally
			{
				EndAction(source);
			}
		}
	}
}
