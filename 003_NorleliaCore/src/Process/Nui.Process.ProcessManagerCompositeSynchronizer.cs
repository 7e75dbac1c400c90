/*
 * Keeps repository data derived from process schemas in step with the schema manager by attaching
 * three synchronizers to its events. Actualizing a process saves its sub-process, start-timer and
 * timer-schedule data, and removing an item removes all three. Enabling, disabling or changing a
 * process's version touches only the timer schedule. Each synchronizer is created on first use
 * with the system user connection of the manager's application connection, unless one was passed
 * to the internal constructor. That constructor leaves the manager unset, so Manager must be
 * assigned before InitializeSubscriptions or before any synchronizer is created lazily.
 */
namespace Norlelia.Core.Process
{
	using Core.DB;
	using Quartz;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Factories;

	/// <summary>
	/// Composite synchronizer of meta-data with repository.
	/// </summary>
	internal class ProcessManagerCompositeSynchronizer
	{

		#region Fields: Private

		private ProcessSchemaManager _manager;

		private SubProcessInProcessMetaDataSynchronizer _subProcessInProcessSynchronizer;

		private StartTimerInProcessMetaDataSynchronizer _startTimerInprocessSynchronizer;

		private StartTimerScheduleSynchronizer _startTimerScheduleSynchronizer;

		#endregion

		#region Constructors: Internal

		internal ProcessManagerCompositeSynchronizer(SubProcessInProcessMetaDataSynchronizer subProcessSynchronizer = null,
		StartTimerInProcessMetaDataSynchronizer startTimerSynchronizer = null, StartTimerScheduleSynchronizer timerScheduleSynchronizer = null) {
			_subProcessInProcessSynchronizer = subProcessSynchronizer;
			_startTimerInprocessSynchronizer = startTimerSynchronizer;
			_startTimerScheduleSynchronizer = timerScheduleSynchronizer;
		}

		#endregion

		#region Constructors: Public

		public ProcessManagerCompositeSynchronizer(ProcessSchemaManager manager) {
			_manager = manager;
		}

		#endregion

		#region Properties: Private

		private UserConnection SystemUserConnection {
			get {
				return _manager.AppConnection.SystemUserConnection;
			}
		}

		#endregion

		#region Properties: Internal

		internal ProcessSchemaManager Manager {
			set {
				_manager = value;
			}
		}

		internal IProcessMetaDataSynchronizer SubProcessInProcessSynchronizer {
			get {
				if (_subProcessInProcessSynchronizer == null) {
					// Creating the executor needs _manager, so with the internal constructor and
					// no synchronizer passed in, the Manager setter must have run first.
					IQueryExecutor queryExecutor = _manager.CreateQueryExecutor(SystemUserConnection);
					_subProcessInProcessSynchronizer = new SubProcessInProcessMetaDataSynchronizer(queryExecutor);
				}
				return _subProcessInProcessSynchronizer;
			}
		}
		
		internal IProcessMetaDataSynchronizer StartTimerInProcessSynchronizer {
			get {
				if (_startTimerInprocessSynchronizer == null) {
					IQueryExecutor queryExecutor = _manager.CreateQueryExecutor(SystemUserConnection);
					_startTimerInprocessSynchronizer = new StartTimerInProcessMetaDataSynchronizer(queryExecutor);
				}
				return _startTimerInprocessSynchronizer;
			}
		}
		
		internal IProcessMetaDataSynchronizer StartTimerScheduleSynchronizer {
			get {
				// Unlike the other two synchronizers, this one takes the system user connection
				// directly rather than a query executor.
				return _startTimerScheduleSynchronizer ?? (_startTimerScheduleSynchronizer = new StartTimerScheduleSynchronizer(SystemUserConnection));
			}
		}

		#endregion

		#region Methods: Public

		public void InitializeSubscriptions() {
			// Each handler resolves its synchronizer only when the event fires, so nothing is
			// built until it is first needed. Calling this method twice attaches every handler
			// twice.
			_manager.ProcessInfoActualized += (sender, args) => SubProcessInProcessSynchronizer.SaveData(args.Process);
			_manager.ProcessInfoActualized += (sender, args) => StartTimerInProcessSynchronizer.SaveData(args.Process);
			_manager.ProcessInfoActualized += (sender, args) => StartTimerScheduleSynchronizer.SaveData(args.Process);
			
			// The removed item's Instance must be a ProcessSchema; otherwise the cast throws
			// inside the handler.
			_manager.ItemRemoving += (sender, args) => SubProcessInProcessSynchronizer.RemoveData((ProcessSchema)args.Item.Instance);
			_manager.ItemRemoving += (sender, args) => StartTimerInProcessSynchronizer.RemoveData((ProcessSchema)args.Item.Instance);
			_manager.ItemRemoving += (sender, args) => StartTimerScheduleSynchronizer.RemoveData((ProcessSchema)args.Item.Instance);
			
			// Disabling removes the schedule and enabling saves it again, while the start-timer
			// metadata saved on actualization is left as it was.
			_manager.ProcessEnabled += (sender, args) => StartTimerScheduleSynchronizer.SaveData(args.Process);
			_manager.ProcessDisabled += (sender, args) => StartTimerScheduleSynchronizer.RemoveData(args.Process);
			_manager.ProcessVersionChanged += (sender, args) => StartTimerScheduleSynchronizer.SaveData(args.Process);
		}

		#endregion

	}
} 
