namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessActivity

	/// <summary>
	/// Run-time activity of a process (a task, a sub-process, the process itself): it belongs to a
	/// schema, can wait to be completed and gives back a result.
	/// </summary>
	public class ProcessActivity : ProcessFlowElement
	{

		#region Fields: Private

		private string _schemaManagerName;
		private IResourceStorage _storage;

		#endregion

		#region Constructors: Protected

		protected ProcessActivity() { }

		#endregion

		#region Constructors: Public

		public ProcessActivity(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Manager of the schema of the activity.
		/// </summary>
		public virtual ISchemaManager SchemaManager {
			get {
				return UserConnection?.ProcessSchemaManager;
			}
		}

		/// <summary>
		/// Name of the manager of the schema of the activity.
		/// </summary>
		public virtual string SchemaManagerName {
			get {
				return _schemaManagerName ?? SchemaManager?.Name;
			}
			set {
				_schemaManagerName = value;
			}
		}

		/// <summary>
		/// Schema of the activity.
		/// </summary>
		public virtual Schema Schema { get; set; }

		/// <summary>
		/// Storage of the resources of the activity.
		/// </summary>
		public virtual IResourceStorage Storage {
			get {
				return _storage ?? UserConnection?.ResourceStorage;
			}
			set {
				_storage = value;
			}
		}

		/// <summary>
		/// Result value of the activity.
		/// </summary>
		public virtual object Result { get; set; }

		/// <summary>
		/// Whether the page of the activity is shown while it runs.
		/// </summary>
		public virtual bool IsShownExecutionPage { get; set; }

		/// <summary>
		/// Lane the activity is placed in.
		/// </summary>
		public virtual ProcessLane ProcessLane { get; set; }

		/// <summary>
		/// Whether the state of the activity is kept in memory.
		/// </summary>
		public virtual bool SerializeToMemory { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Whether the run of the process stops after the activity was executed.
		/// </summary>
		protected virtual bool NeedBreakProcessExecuting(ProcessActivityAfterEventArgs e) {
			return false;
		}

		/// <summary>
		/// Writes the result values of the activity into the parameters of its process: each parameter of its schema
		/// element that a property of the same name holds goes to the store of its interpreted process, at the
		/// parameter's path (e.g. the record id of a start signal, which the formulas of the flow read).
		/// </summary>
		protected virtual void WriteProcessParameters() {
			var owner = Owner as ProcessComponentSet;
			var schemaElement = owner?.BaseProcessSchema.BaseElements.FindByUId(SchemaElementUId)
				as IParametrizedProcessSchemaElement;
			if (schemaElement == null) {
				return;
			}
			foreach (ProcessSchemaParameter parameter in schemaElement.ForceGetParameters()) {
				object value = GetType().GetProperty(parameter.Name)?.GetValue(this);
				string path = FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameter.UId, SchemaElementUId);
				switch (value) {
					case Guid guidValue: owner.ParameterStore.SetParameterValue(owner.UId, path, guidValue); break;
					case string stringValue: owner.ParameterStore.SetParameterValue(owner.UId, path, stringValue); break;
					case int intValue: owner.ParameterStore.SetParameterValue(owner.UId, path, intValue); break;
					case bool boolValue: owner.ParameterStore.SetParameterValue(owner.UId, path, boolValue); break;
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Runs after an element executed outside the process queue.
		/// </summary>
		public virtual void ExternalExecute(ProcessActivityAfterEventArgs e) {
			if (NeedBreakProcessExecuting(e)) {
				return;
			}
			ExecutedEventHandler?.Invoke(this, e);
		}

		/// <summary>
		/// Returns all the results the activity can give, by identifier.
		/// </summary>
		public virtual Dictionary<Guid, string> GetResultParameterAllValues(UserConnection userConnection,
				ProcessSchemaUserTask schemaUserTask) {
			return new Dictionary<Guid, string>();
		}

		/// <summary>
		/// Returns the results the activity may give now, by identifier.
		/// </summary>
		public virtual Dictionary<Guid, string> GetResultParameterAllowedValues() {
			return new Dictionary<Guid, string>();
		}

		/// <summary>
		/// Returns the identifiers of the results the activity may give now, as JSON.
		/// </summary>
		public virtual string GetResultAllowedValues() {
			return string.Empty;
		}

		/// <summary>
		/// Returns the data a client needs to execute the activity.
		/// </summary>
		public virtual string GetExecutionData() {
			return string.Empty;
		}

		/// <summary>
		/// Returns the schema element the activity was made from.
		/// </summary>
		public virtual BaseProcessSchemaElement GetSchemaElement() {
			ProcessSchema processSchema = Owner?.ProcessSchema;
			return processSchema?.FindBaseElementByUId(SchemaElementUId);
		}

		/// <summary>
		/// Whether the activity runs again after it was done.
		/// </summary>
		public virtual bool GetIsReexecution() {
			return LoopCounter > 1;
		}

		/// <summary>
		/// Turns the filters of a data source of the activity into process filters.
		/// </summary>
		public virtual string ConvertToProcessDataSourceFilters(Guid entitySchemaUId, string dataSourceFilters) {
			return dataSourceFilters;
		}

		/// <summary>
		/// Sets the parameter properties of the activity from values given by parameter name, before
		/// the activity completes.
		/// </summary>
		public virtual void ApplyParameterValues(IReadOnlyDictionary<string, object> parameterValues) {
			if (parameterValues == null) {
				return;
			}
			Type type = GetType();
			foreach (KeyValuePair<string, object> pair in parameterValues) {
				PropertyInfo property = type.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance);
				if (property == null || !property.CanWrite) {
					continue;
				}
				object value = pair.Value;
				Type propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
				if (value != null && !propertyType.IsInstanceOfType(value)) {
					value = propertyType == typeof(Guid)
						? Guid.Parse(value.ToString())
						: Convert.ChangeType(value, propertyType);
				}
				property.SetValue(this, value);
			}
		}

		#endregion

	}

	#endregion

}
