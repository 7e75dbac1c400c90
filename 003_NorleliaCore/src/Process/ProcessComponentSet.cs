namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessComponentSet

	/// <summary>
	/// Instance of an interpreted process: the elements made from its schema by the element
	/// factory, executed one by one as the flow engine reaches them.
	/// </summary>
	public class ProcessComponentSet : Process
	{

		#region Constants: Private

		private const string SchemaUIdPropertyName = "SchemaUId";
		private const string FlowSchemaUIdPropertyName = "FlowSchemaUId";
		private const string IsProcessExecutedBySignalPropertyName = "IsProcessExecutedBySignal";

		#endregion

		#region Fields: Private

		private readonly IProcessParameterStore _parameterStore;
		private IProcessElementFactory _elementFactory;

		#endregion

		#region Constructors: Public

		public ProcessComponentSet(UserConnection userConnection, BaseProcessSchema schema,
				IProcessParameterStore parameterStore) : base(userConnection) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			BaseProcessSchema = schema;
			Schema = schema;
			SchemaUId = schema.UId;
			Name = schema.Name;
			Caption = schema.Caption;
			SerializeToDB = schema.SerializeToDB;
			IsLogging = schema.IsLogging;
			UseFlowEngineMode = true;
			_parameterStore = parameterStore;
			ParameterValueProvider = new ProcessParameterValueProvider(userConnection, this, parameterStore);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the flow schema the instance runs by.
		/// </summary>
		public Guid FlowSchemaUId { get; set; }

		/// <summary>
		/// Store of the parameter values of the instance.
		/// </summary>
		public IProcessParameterStore ParameterStore {
			get {
				return _parameterStore;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Raised after an element of the instance was executed.
		/// </summary>
		public event EventHandler<ProcessActivityAfterEventArgs> ProcessFlowElementExecuted;

		#endregion

		#region Methods: Private

		private IProcessElementFactory ElementFactory {
			get {
				return _elementFactory ??
					(_elementFactory = BaseProcessSchema.DependencyFactory.CreateProcessElementFactory(this));
			}
		}

		private ProcessFlowElement GetOrCreateElement(string elementName) {
			ProcessFlowElement element = FindFlowElementByName(elementName);
			if (element != null) {
				return element;
			}
			BaseProcessSchemaElement schemaElement = BaseProcessSchema.BaseElements.GetByName(elementName);
			element = ElementFactory.CreateProcessElement(schemaElement);
			element.Name = schemaElement.Name;
			element.SchemaElementUId = schemaElement.UId;
			if (element.UId == Guid.Empty) {
				element.UId = Guid.NewGuid();
			}
			element.ExecutedEventHandler += OnElementExecuted;
			InitializeFlowElementProperties(element);
			return element;
		}

		private void OnElementExecuted(object sender, ProcessActivityAfterEventArgs e) {
			ProcessFlowElementExecuted?.Invoke(sender, e);
		}

		private void SetParameterValues<TValue>(IDictionary<string, TValue> nameValueMap) {
			if (nameValueMap == null) {
				return;
			}
			foreach (KeyValuePair<string, TValue> pair in nameValueMap) {
				ProcessSchemaParameter parameter = BaseProcessSchema.Parameters.GetByName(pair.Key);
				string path = FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameter.UId);
				object value = pair.Value;
				ProcessParameterInfo parameterInfo = _parameterStore.FindParameterInfo(UId, path);
				if (parameterInfo != null) {
					parameterInfo.Source = ProcessSchemaParameterValueSource.ConstValue;
					parameterInfo.Value = value == null ? null : Convert.ToString(value,
						System.Globalization.CultureInfo.InvariantCulture);
					_parameterStore.SaveParameterInfo(UId, path, parameterInfo);
				}
				SetParameterValue(parameter.Name, value);
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyPropertiesDataValues(DataReader reader) {
			base.ApplyPropertiesDataValues(reader);
			switch (reader.CurrentName) {
				case FlowSchemaUIdPropertyName:
					FlowSchemaUId = reader.GetGuidValue();
					break;
				case IsProcessExecutedBySignalPropertyName:
					IsProcessExecutedBySignal = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Makes the instance of a process from its stored state.
		/// </summary>
		public static ProcessComponentSet Restore(string serializedPropertiesData, UserConnection userConnection) {
			var data = Newtonsoft.Json.Linq.JObject.Parse(serializedPropertiesData);
			Guid schemaUId = new Guid((string)data[SchemaUIdPropertyName]);
			BaseProcessSchema schema = userConnection.ProcessSchemaManager.FindInstanceByUId(schemaUId);
			var processComponentSet = new ProcessComponentSet(userConnection, schema,
				Norlelia.Core.Process.ProcessServiceProvider.GetInstance().FlowEngineStateService);
			using (var reader = new JsonDataReader(new System.IO.StringReader(serializedPropertiesData))) {
				reader.Read();
				reader.ReadInto();
				processComponentSet.ReadPropertiesData(reader);
			}
			return processComponentSet;
		}

		/// <summary>
		/// Creates the instance of another interpreted process (a sub-process).
		/// </summary>
		public ProcessComponentSet CreateProcessComponentSet(UserConnection userConnection, BaseProcessSchema schema) {
			return ProcessServiceProvider.CreateProcessComponentSet(userConnection, schema);
		}

		/// <summary>
		/// Registers the instance as a running process.
		/// </summary>
		public void Register() {
			RegisterInDB(UserConnection, ProcessStatus.Running, string.Empty);
			Status = ProcessStatus.Running;
		}

		/// <summary>
		/// Sets the parameters of the process from values given by name.
		/// </summary>
		public void InitializeProcessComponentSetParameters(Dictionary<string, string> nameValueMap) {
			SetParameterValues(nameValueMap);
		}

		/// <summary>
		/// Sets the parameters of the process from values given by name.
		/// </summary>
		public void InitializeProcessComponentSetParameters(Dictionary<string, object> nameValueMap) {
			SetParameterValues(nameValueMap);
		}

		/// <summary>
		/// Takes the parameter values of another instance of the process.
		/// </summary>
		public void InitializeProcessComponentSetParameters(ProcessComponentSet source) {
			foreach (ProcessSchemaParameter parameter in BaseProcessSchema.Parameters) {
				SetParameterValue(parameter.Name, source.GetParameterValue(parameter));
			}
		}

		/// <summary>
		/// Executes the element with the given name.
		/// </summary>
		public bool Execute(string flowElementName) {
			ProcessFlowElement element = GetOrCreateElement(flowElementName);
			InternalContext.SenderName = flowElementName;
			bool result = element.Execute(InternalContext);
			if (!result) {
				FillWaitingUserTaskCollection(element);
			}
			return result;
		}

		/// <summary>
		/// Executes the start element with the given name for a record.
		/// </summary>
		public bool Execute(string flowElementName, Guid entityId) {
			ProcessFlowElement element = GetOrCreateElement(flowElementName);
			if (element is ProcessStartSignalEvent startSignal) {
				startSignal.RecordId = entityId;
			}
			return Execute(flowElementName);
		}

		public override void WritePropertiesData(DataWriter writer, bool writeFlowElements = true) {
			writer.WriteValue(SchemaUIdPropertyName, SchemaUId, Guid.Empty);
			writer.WriteValue(FlowSchemaUIdPropertyName, FlowSchemaUId, Guid.Empty);
			writer.WriteValue(IsProcessExecutedBySignalPropertyName, IsProcessExecutedBySignal, false);
			base.WritePropertiesData(writer, writeFlowElements);
		}

		#endregion

	}

	#endregion

}
