/*
 * Runs one dynamic case stage as a process activity. Initialize must supply a dispatcher first,
 * because every member that reads ElementDispatcher throws until then. Executing a stage completes
 * the other stage tasks that are running, and completing a stage cancels the activities still
 * running inside it. Whether the stage is final and whether it has elements are looked up in the
 * owning schema once and then cached.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Process;

	#region Class: DcmStageUserTask

	/// <summary>
	/// Represents process element of the stage dynamic case.
	/// </summary>
	internal sealed class DcmStageUserTask : ProcessActivity
	{
		#region Fields: Private

		/// <summary>
		/// These flags record whether the cached values below have been computed, so a false result
		/// is cached too.
		/// </summary>
		private bool _isFinalStageInitialized;
		private bool _hasStageElementsInitialized;

		#endregion
		
		#region Fields: Private

		private DcmSchema _dcmSchema;
		private bool _isFinalStage;
		private bool _hasStageElements;

		#endregion

		#region Fields: Private

		private IProcessFlowElementDispatcher _elementDispatcher;

		#endregion

		#region Constructors: Public

		public DcmStageUserTask(UserConnection userConnection) : base(userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			IsLogging = true;
			SerializeToDB = true;
		}

		#endregion

		#region Properties: Private

		private DcmSchema DcmSchema {
			get {
				// Cached on first read. The owning process schema must be a DcmSchema, otherwise
				// the cast throws.
				return _dcmSchema ?? (_dcmSchema = (DcmSchema)Owner.BaseProcessSchema);
			}
		}

		private bool IsFinalStage {
			get {
				if (!_isFinalStageInitialized) {
					DcmSchema dcmSchema = DcmSchema;
					DcmSchemaStage stage = dcmSchema.Stages.FindByUId(SchemaElementUId);
					_isFinalStage = dcmSchema.GetIsFinalStage(stage);
					_isFinalStageInitialized = true;
				}
				return _isFinalStage;
			}
		}

		private bool HasStageElements {
			get {
				if (!_hasStageElementsInitialized) {
					DcmSchemaStage stage = DcmSchema.Stages.FindByUId(SchemaElementUId);
					_hasStageElements = !stage.Elements.IsNullOrEmpty();
					_hasStageElementsInitialized = true;
				}
				return _hasStageElements;
			}
		}

		private IProcessFlowElementDispatcher ElementDispatcher {
			get {
				if (_elementDispatcher == null) {
					throw new InvalidObjectStateException();
				}
				return _elementDispatcher;
			}
		}

		private bool IsSatisfiedStageCompletionCondition {
			get {
				return !GetRunningElements().Any();
			}
		}

		#endregion

		#region Methods: Private

		private bool GetIsProcessElementInStage(ProcessActivity element, DcmSchemaStage stage) {
			// An element belongs to the stage only if its schema element exists in the whole
			// schema and the same UId also appears among the stage's own elements.
			BaseProcessSchemaElement schemaElement = DcmSchema.BaseElements.FindByUId(element.SchemaElementUId);
			if (schemaElement != null) {
				schemaElement = stage.Elements.FindByUId(schemaElement.UId);
			}
			return schemaElement != null;
		}

		private IList<ProcessActivity> GetRunningElements() {
			IProcessFlowElementDispatcher elementDispatcher = ElementDispatcher;
			DcmSchemaStage stage = DcmSchema.Stages.FirstOrDefault(item => item.UId == SchemaElementUId);
			if (stage == null) {
				const string messageTemplate = "Schema for stage {0} is not found. Process instance: {1}";
				// A missing stage is logged as a warning and treated as having no running
				// elements. IsSatisfiedStageCompletionCondition then reports the stage as
				// finished.
				Log.WarnFormat(messageTemplate, SchemaElementUId, Owner.UId);
				return new List<ProcessActivity>();
			}
			return elementDispatcher.GetRunningElements<ProcessActivity>()
				.Where(element => GetIsProcessElementInStage(element, stage)).ToList();
		}

		private void CancelRunningActivities() {
			IList<ProcessActivity> runningElements = GetRunningElements();
			var runningAdapters = new List<Guid>();
			var runningActivities = new List<Guid>();
			foreach (var element in runningElements) {
				Guid elementUId = element.UId;
				// Nested process component sets are cancelled separately, with MustKeepProcessData
				// set so their process data is kept. Plain activities are cancelled without
				// arguments.
				if (element is ProcessComponentSet) {
					runningAdapters.Add(elementUId);
				} else {
					runningActivities.Add(elementUId);
				}
			}
			// Process activities mustn't canceled with parameters.
			ElementDispatcher.CancelActivityExecution(runningActivities);
			var args = new CancelProcessExecutingEventArgs() {
				MustKeepProcessData = true
			};
			ElementDispatcher.CancelActivityExecution(runningAdapters, args);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// <see cref="ProcessFlowElement.InternalExecute(ProcessExecutingContext)"/>
		/// </summary>
		protected override bool InternalExecute(ProcessExecutingContext context) {
			base.InternalExecute(context);
			// Entering this stage completes every other running stage task of the process. ToList
			// takes the snapshot before completion changes the set of running elements.
			IEnumerable<Guid> runningElements = ElementDispatcher.GetRunningElements<DcmStageUserTask>()
				.Select(userTask => userTask.UId).Where(elementUId => elementUId != UId).ToList();
			ElementDispatcher.CompleteActivityExecution(runningElements);
			// Returns true only for a final stage that has no elements; every other stage returns
			// false here.
			return IsFinalStage && !HasStageElements;
		}

		/// <summary>
		/// <see cref="ProcessFlowElement.WriteProcessParameters()"/>
		/// </summary>
		protected override void WriteProcessParameters() {
			// Parameters must not be saved to execution data.
		}

		/// <summary>
		/// <see cref="ProcessActivity.NeedBreakProcessExecuting(ProcessActivityAfterEventArgs)"/>
		/// </summary>
		protected override bool NeedBreakProcessExecuting(ProcessActivityAfterEventArgs e) {
			// Sets e.Result and returns false for a final stage without elements or for any status
			// other than Done. Only a Done stage that is either not final or has elements returns
			// true.
			if ((IsFinalStage && !HasStageElements) || Status != ProcessStatus.Done) {
				// Elements of stage should proceed, when case proceed by stage
				e.Result = true;
				return false;
			}
			return true;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Initialize current element.
		/// </summary>
		/// <param name="elementDispatcher">Element dispatcher.</param>
		internal void Initialize(IProcessFlowElementDispatcher elementDispatcher) {
			ValidateUtilities.CheckArgumentNull(elementDispatcher, "elementDispatcher");
			_elementDispatcher = elementDispatcher;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Completes element execution.
		/// </summary>
		/// <param name="parameters">Completion parameters.</param>
		public override bool CompleteExecuting(params object[] parameters) {
			// Running activities of this stage are cancelled before the base completion runs.
			CancelRunningActivities();
			return base.CompleteExecuting(parameters);
		}

		/// <summary>
		/// Cancels current element execution.
		/// </summary>
		/// <param name="parameters">Cancellation parameters.</param>
		public override void CancelExecuting(params object[] parameters) {
			// A final stage with no running elements is logged as Done instead of being cancelled.
			// Every other case falls through to the base cancellation.
			if (IsFinalStage && IsSatisfiedStageCompletionCondition) {
				UpdateStatusInLog(UserConnection, ProcessStatus.Done);
			} else {
				base.CancelExecuting(parameters);
			}
		}

		#endregion
	}

	#endregion
}
