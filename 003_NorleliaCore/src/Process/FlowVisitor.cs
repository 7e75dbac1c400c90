namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	#endregion

	#region Class: FlowVisitor

	/// <summary>
	/// Walks the flow schema of one running process: gateways are passed at once, and every other
	/// element reached is handed over to be executed by the process.
	/// </summary>
	public class FlowVisitor
	{

		#region Constants: Private

		private const string ProcessUIdPropertyName = "ProcessUId";
		private const string ExecutingElementsPropertyName = "ExecutingElements";

		#endregion

		#region Fields: Private

		private static readonly HashSet<string> _passThroughElementNames = new HashSet<string> {
			"EG", "IG", "PG", "EBG", "SF", "CSF", "EE"
		};
		private readonly IFlowSchemaStateService _stateService;
		private readonly HashSet<string> _executingElements = new HashSet<string>();

		#endregion

		#region Constructors: Public

		public FlowVisitor(IFlowSchemaStateService stateService) {
			_stateService = stateService;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Called for every element that must be executed by the process: the element and the one
		/// before it.
		/// </summary>
		internal Action<FlowElement, FlowElement> ElementReached { get; set; }

		/// <summary>
		/// Service the elements of the flow use while they are passed.
		/// </summary>
		internal FlowService FlowService { get; set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the process instance.
		/// </summary>
		public Guid ProcessUId { get; set; }

		/// <summary>
		/// Flow schema the process runs by.
		/// </summary>
		public FlowSchema FlowSchema { get; set; }

		/// <summary>
		/// Names of the elements handed over for execution and not yet completed.
		/// </summary>
		public IEnumerable<string> ExecutingElements {
			get {
				return _executingElements;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Marks an element as completed.
		/// </summary>
		internal void Complete(string elementName) {
			_executingElements.Remove(elementName);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Goes on to the given elements.
		/// </summary>
		public virtual void Visit(IEnumerable<FlowElement> nextFlowElements, FlowElement previousFlowElement) {
			foreach (FlowElement flowElement in nextFlowElements.ToList()) {
				FlowElement element = FlowSchema == null ? flowElement : FlowSchema.GetFlowElementInstance(flowElement);
				element.ParameterStore = element.ParameterStore ?? _stateService;
				element.FlowService = element.FlowService ?? FlowService;
				if (_passThroughElementNames.Contains(element.BpmnElementName)) {
					element.Accept(this, previousFlowElement);
					continue;
				}
				_executingElements.Add(element.Name);
				ElementReached?.Invoke(element, previousFlowElement);
			}
		}

		/// <summary>
		/// Restores the state written by <see cref="Serialize"/>.
		/// </summary>
		public void RestoreState(FlowSchema flowSchema, string serializedValue) {
			FlowSchema = flowSchema;
			JObject data = JObject.Parse(serializedValue);
			ProcessUId = new Guid((string)data[ProcessUIdPropertyName]);
			_executingElements.Clear();
			foreach (JToken name in (JArray)data[ExecutingElementsPropertyName]) {
				_executingElements.Add((string)name);
			}
		}

		/// <summary>
		/// Returns the state of the visitor as JSON.
		/// </summary>
		public string Serialize() {
			var data = new JObject {
				[ProcessUIdPropertyName] = ProcessUId.ToString(),
				[ExecutingElementsPropertyName] = new JArray(_executingElements.Cast<object>().ToArray())
			};
			return data.ToString(Formatting.None);
		}

		#endregion

	}

	#endregion

}
