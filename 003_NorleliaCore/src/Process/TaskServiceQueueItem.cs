namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Security.Principal;
	using System.Web;
	using System.Web.Security;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core.Factories;

	/// <summary>
	/// The task queue item object.
	/// </summary>
	[Serializable]
	public class TaskServiceQueueItem
	{
		/// <summary>
		/// Gets or sets whether the operation is over. True - the operation was successfully completed.
		/// </summary>
		public bool Result { get; set; }

		/// <summary>
		/// The unique identifier of the process instance to which the item belongs.
		/// </summary>
		public Guid UId { get; set; }

		/// <summary>
		/// The unique identifier of the process schema to which the item belongs.
		/// </summary>
		public Guid SchemaId { get; set; }

		/// <summary>
		/// The unique identifier of the flow element due to which the item is populated.
		/// </summary>
		public Guid FlowElementUId { get; set; }

		/// <summary>
		/// The unique identifier of the previous flow element.
		/// </summary>
		public Guid PreviousFlowElementUId { get; set; }

		/// <summary>
		/// The name of the process flow element.
		/// </summary>
		public string FlowElementName { get; set; }

		/// <summary>
		/// Gateway conditions evaluation results.
		/// </summary>
		public LinkedList<Tuple<Guid, string, bool>> GatewayConditions { get; set; }

		/// <summary>
		/// Gets or sets the condition evaluation strategy.
		/// </summary>
		public ConditionEvalStrategy EvalStrategy { get; set; }

		/// <summary>
		/// The item type.
		/// </summary>
		public TaskServiceQueueItemType Type { get; set; }

		/// <summary>
		/// The process schema that is serialized for further receiving.
		/// </summary>
		public string Body { get; set; }

		/// <summary>
		/// The error message occured when executing the flow element.
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Process scheme that will be serialized for further reception.
		/// </summary>
		[JsonIgnore]
		public FlowSchema FlowSchema {
			get {
				return _flowSchema;
			}
			set {
				_flowSchema = value;
			}
		}

		/// <summary>
		/// Excluded from both binary and JSON serialization; it travels as the Body string instead.
		/// </summary>
		[NonSerialized]
		private FlowSchema _flowSchema;

		#region Methods: Public

		/// <summary>
		/// Serializes the item to the JSON string.
		/// </summary>
		/// <param name="taskServiceQueueItem">The task queue item object.</param>
		public static string Serialize(TaskServiceQueueItem taskServiceQueueItem) {
			// Serialize overwrites Body from FlowSchema, so any Body set by hand is replaced.
			if (taskServiceQueueItem == null) {
				throw new NullOrEmptyException(string.Format(
					new LocalizableString(typeof(TaskServiceQueueItem).Assembly.GetName().Name, "TaskServiceQueueItem.Exception.IncorrectSerializationObject")));
			}
			// A missing schema yields an empty Body, which Deserialize maps back to a null
			// FlowSchema.
			if (taskServiceQueueItem.FlowSchema == null) {
				taskServiceQueueItem.Body = string.Empty;
			} else {
				taskServiceQueueItem.Body = taskServiceQueueItem.FlowSchema.Serialize();
			}
			return Json.Serialize(taskServiceQueueItem);
		}

		/// <summary>
		/// Deserializes the item to the JSON string.
		/// </summary>
		/// <param name="taskServiceQueueItemString">JSON string with task queue item.</param>
		public static TaskServiceQueueItem Deserialize(string taskServiceQueueItemString) {
			if (string.IsNullOrEmpty(taskServiceQueueItemString)) {
				throw new NullOrEmptyException(string.Format(
					new LocalizableString(typeof(TaskServiceQueueItem).Assembly.GetName().Name, "TaskServiceQueueItem.Exception.NullOrEmptyJson")));
			}
			TaskServiceQueueItem taskServiceQueueItem;
			try {
				// Only malformed JSON is translated; other deserialization errors propagate
				// unchanged.
				taskServiceQueueItem = Json.Deserialize<TaskServiceQueueItem>(taskServiceQueueItemString);
			} catch (JsonReaderException) {
				throw new SerializationException(string.Format(
					new LocalizableString(typeof(TaskServiceQueueItem).Assembly.GetName().Name, "TaskServiceQueueItem.Exception.IncorrectJson")));
			}
			// Null and empty Body both give a null schema.
			taskServiceQueueItem.FlowSchema = StringUtilities.IsNullOrEmpty(taskServiceQueueItem.Body)
				? null
				: FlowSchema.Deserialize(taskServiceQueueItem.Body);
			return taskServiceQueueItem;
		}

		/// <exclude/>
		public override int GetHashCode() {
			// Hash is reference-based while Equals compares values, so equal items may hash
			// differently in collections.
			return base.GetHashCode();
		}

		/// <exclude/>
		public override bool Equals(object obj) {
			var taskServiceQueueItem = obj as TaskServiceQueueItem;
			if (taskServiceQueueItem == null) {
				return false;
			}
			// GatewayConditions, EvalStrategy, ErrorMessage and PreviousFlowElementUId do not take
			// part in equality.
			return
				taskServiceQueueItem.Result == Result &&
				taskServiceQueueItem.Body == Body &&
				taskServiceQueueItem.FlowElementName == FlowElementName &&
				taskServiceQueueItem.FlowElementUId == FlowElementUId &&
				taskServiceQueueItem.UId == UId &&
				taskServiceQueueItem.SchemaId == SchemaId &&
				taskServiceQueueItem.Type == Type;
		}

		#endregion
	}
}
