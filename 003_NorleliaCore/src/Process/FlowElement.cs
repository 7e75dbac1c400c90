namespace Norlelia.Core.Process
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using Norlelia.Common;

	/// <summary>
	/// Represents base element of a business process. 
	/// </summary>
	[DebuggerDisplay("Name = {Name}")]
	public class FlowElement : IFlowElement
	{
		#region Fields: Private

		/// <summary>
		/// Also written into stored values, so changing it makes saved parameter paths read back as
		/// a single path.
		/// </summary>
		private const char ParameterPathPropertyValueDelimiter = ';';

		/// <summary>
		/// UId of flow element.
		/// </summary>
		private const string UIdPropertyName = "IB1";
		/// <summary>
		/// Name of flow element.
		/// </summary>
		private const string NamePropertyName = "IB2";
		/// <summary>
		/// Name of source BPMN-element from flow-chart.
		/// </summary>
		private const string BpmnElementNamePropertyName = "IB3";
		/// <summary>
		/// Path of current parameter
		/// </summary>
		private const string ParameterPathPropertyName = "IB4";
		/// <summary>
		/// Is flow element used in event-subprocess flag.
		/// </summary>
		private const string IsUsedInEventSubProcessPropertyName = "IB5";
		/// <summary>
		/// Null until DataWriterSettings is first read.
		/// </summary>
		private JsonDataWriterSettings _dataWriterSettings;

		#endregion

		#region Constructors: Protected 

		/// <summary>
		/// Initializes a new instance of the <see cref="FlowElement"/> class.
		/// </summary>
		protected FlowElement() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FlowElement"/> class.
		/// </summary>
		/// <param name="bpmnElementName"> BPMN element name. </param>
		protected FlowElement(string bpmnElementName) {
			// Throws for a null or empty name, so elements built this way always carry a BPMN
			// name.
			ValidateUtilities.CheckArgumentNullOrEmpty(bpmnElementName, nameof(bpmnElementName));
			BpmnElementName = bpmnElementName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FlowElement" /> class.
		/// </summary>
		/// <param name="flowElement">Flow element.</param>
		protected FlowElement(FlowElement flowElement) {
			// Copies references: the clone shares the schema, parameter store, flow service and
			// the same ParameterPathes list, so changing that list through one element changes it
			// for both. IsUsedInEventSubProcess and Visited handlers are not copied.
			UId = flowElement.UId;
			Name = flowElement.Name;
			BpmnElementName = flowElement.BpmnElementName;
			FlowSchema = flowElement.FlowSchema;
			ParameterPathes = flowElement.ParameterPathes;
			ParameterStore = flowElement.ParameterStore;
			FlowService = flowElement.FlowService;
		}

		#endregion

		#region Constructors: Public 

		/// <summary>
		/// Initializes a new instance of the <see cref="FlowElement"/> class.
		/// </summary>
		/// <param name="flowSchema">Flow schema</param>
		/// <param name="bpmnElementName">BPMN element name.</param>
		public FlowElement(FlowSchema flowSchema, string bpmnElementName)
			: this(bpmnElementName) {
			// Checked after the base constructor, so an empty BPMN name is reported before a null
			// schema.
			if (flowSchema == null) {
				throw new ArgumentNullOrEmptyException(nameof(flowSchema));
			}
			FlowSchema = flowSchema;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Created on first use and then reused for all later writes by this element.
		/// </summary>
		protected JsonDataWriterSettings DataWriterSettings => _dataWriterSettings ?? (_dataWriterSettings =
			new JsonDataWriterSettings {
				Formatting = Newtonsoft.Json.Formatting.None,
				WriteDefValues = true
			});

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Gets flag specifying to use flow element cloned instance.
		/// </summary>
		internal virtual bool UseClonedInstance => false;

		/// <summary>
		/// Gets flag specifying to always save element state.
		/// </summary>
		internal virtual bool ForceSaveState => false;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the element.
		/// </summary>
		public Guid UId { get; set; }

		/// <summary>
		/// Name of the element.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Name of source BPMN-element from flow-chart.
		/// </summary>
		public string BpmnElementName { get; private set; }

		/// <summary>
		/// Process schema, flow element is contained in.
		/// </summary>
		public FlowSchema FlowSchema { get; private set; }

		/// <summary>
		/// Container with process parameters
		/// </summary>
		public IProcessParameterStore ParameterStore { get; set; }

		/// <summary>
		/// Flow service
		/// </summary>
		public FlowService FlowService { get; set; }

		/// <summary>
		/// Pathes to process parameters
		/// </summary>
		/// $CompositePropertyVersion 7.5.6$
		public LinkedList<string> ParameterPathes { get; set; }

		/// <summary>
		/// Is flow element used in event-subprocess flag.
		/// </summary>
		public bool IsUsedInEventSubProcess { get; set; }

		#endregion 

		#region Events: Public

		/// <summary>
		/// Occurs when flow element is being visited by flow schema visitor.
		/// </summary>
		public event Func<FlowElement, IEnumerable<FlowElement>> Visited;

		#endregion 

		#region Methods: Private

		/// <summary>
		/// Raises the <see cref="FlowElement.Visited"/> event.
		/// </summary>
		/// <param name="flowElement">Flow element that occurs this event.</param>
		/// <returns>
		/// The List of next flow elements in business process chain.
		/// </returns>
		private IEnumerable<FlowElement> OnVisited(FlowElement flowElement) {
			// With no subscribers the visitor gets an empty list, so the walk stops at this
			// element instead of failing.
			Delegate[] invocationDelegates = Visited?.GetInvocationList();
			if (invocationDelegates == null) {
				return new List<FlowElement>();
			}
			return InvokeDelegates(new object[] {flowElement}, invocationDelegates);
		}

		/// <summary>
		/// Invokes delegates.
		/// </summary>
		/// <param name="args">Arguments for invocation.</param>
		/// <param name="delegates">Delegate collection to invoke.</param>
		private static IEnumerable<FlowElement> InvokeDelegates(object[] args, Delegate[] delegates) {
			var result = new List<FlowElement>();
			foreach (Delegate invocationDelegate in delegates) {
				IEnumerable<FlowElement> nextFlowElements =
					(IEnumerable<FlowElement>)invocationDelegate.Method.Invoke(invocationDelegate.Target, args);
				result.AddRange(nextFlowElements);
			}
			return result;
		}

		#region $CompositePropertyVersion 7.5.6$

		private void FillParameterPathes(string propertyValue) {
			if (StringUtilities.IsNullOrEmpty(propertyValue)) {
				return;
			}
			// Split never returns an empty array, so the length check below does not fire; "A;;B"
			// yields an empty path between A and B.
			string[] parameterPathArray = propertyValue.Split(ParameterPathPropertyValueDelimiter);
			if (parameterPathArray.Length == 0) {
				return;
			}
			var parameterPathes = new LinkedList<string>();
			CollectionUtilities.AddRange(parameterPathes, parameterPathArray);
			// A new list replaces the old one, so lists shared with clones keep their content.
			ParameterPathes = parameterPathes;
		}

		#endregion

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Throws <see cref="NullOrEmptyException"/>.
		/// </summary>
		/// <param name="objectName">Name of the null or empty object.</param>
		protected void ThrowExceptionObjectNullOrEmpty(string objectName) {
			throw new NullOrEmptyException(new LocalizableString("Norlelia.Common", "Exception.ObjectNullOrEmpty"),
				objectName);
		}

		#endregion 

		#region Methods: Internal

		/// <summary>
		/// Subscribes on <see cref="FlowElement.Visited"/> event.
		/// </summary>
		/// <param name="defaultHandler">Default handler for the event.</param>
		internal virtual void SubscribeOnVisited(Func<FlowElement, IEnumerable<FlowElement>> defaultHandler) {
			// Handlers add up; subscribing the same handler twice makes it run twice and its next
			// elements appear twice.
			Visited += defaultHandler;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		public override bool Equals(object obj) {
			var flowElement = obj as FlowElement;
			if (flowElement == null) {
				return false;
			}
			// Equal elements always share UId, so hashing on UId alone keeps the Equals and
			// GetHashCode contract.
			return (UId == flowElement.UId) && (Name == flowElement.Name) &&
				(BpmnElementName == flowElement.BpmnElementName);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. 
		/// </summary>
		public override int GetHashCode() {
			// UId is settable, so changing it while the element sits in a hash set or dictionary
			// key makes it unreachable there.
			return UId.GetHashCode();
		}

		/// <summary>
		/// Provides saving flow element properties values.
		/// </summary>
		/// <param name="dataWriter">Data writer.</param>
		/// <seealso cref="DataWriter"/>
		public virtual void WriteProperties(DataWriter dataWriter) {
			// Values equal to the given default may be left out, depending on the writer's
			// settings; ReadProperties then leaves those members unchanged.
			dataWriter.WriteValue(BpmnElementNamePropertyName, BpmnElementName, string.Empty);
			dataWriter.WriteValue(UIdPropertyName, UId, Guid.Empty);
			dataWriter.WriteValue(NamePropertyName, Name, string.Empty);
			dataWriter.WriteValue(IsUsedInEventSubProcessPropertyName, IsUsedInEventSubProcess, false);
			// Nothing is written for a null or empty list, so on reading the property is absent
			// and ParameterPathes stays as it was.
			if (CollectionUtilities.IsNullOrEmpty(ParameterPathes)) {
				return;
			}
			// Paths are joined with ';', for example "A;B" for the paths A and B. A path that
			// itself holds ';' reads back as two paths.
			string propertyValue = StringUtilities.ConcatIfNotEmpty(ParameterPathes,
				ParameterPathPropertyValueDelimiter.ToString(CultureInfo.InvariantCulture));
			dataWriter.WriteValue(ParameterPathPropertyName, propertyValue, string.Empty);
		}

		/// <summary>
		/// Provides reading flow element properties values.
		/// </summary>
		/// <param name="dataReader">Data reader.</param>
		/// <seealso cref="DataReader"/>
		public virtual void ReadProperties(DataReader dataReader) {
			// Called once per stored property; unknown names are ignored so derived types can
			// handle their own names in overrides.
			switch (dataReader.CurrentName) {
				case UIdPropertyName:
					UId = dataReader.GetGuidValue();
					break;
				case NamePropertyName:
					Name = dataReader.GetStringValue();
					break;
				case BpmnElementNamePropertyName:
					// Reading can set the BPMN name without the non-empty check done by the
					// constructor.
					BpmnElementName = dataReader.GetStringValue();
					break;
				case ParameterPathPropertyName:
					string propertyValue = dataReader.GetStringValue();
					FillParameterPathes(propertyValue);
					break;
				case IsUsedInEventSubProcessPropertyName:
					IsUsedInEventSubProcess = dataReader.GetBoolValue();
					break;
			}
		}

		/// <summary>
		/// The implementation of visitor pattern.
		/// </summary>
		/// <param name="visitor">The visitor object.</param>
		/// <param name="previousFlowElement">Previous flow element in the flow.</param>
		public virtual void Accept(FlowVisitor visitor, FlowElement previousFlowElement = null) {
			// Next elements are gathered before the visitor is called, so the visitor works on the
			// handlers' combined result in subscription order.
			IEnumerable<FlowElement> nextFlowElements = OnVisited(this);
			// The first element in a walk has no predecessor, so it stands as its own previous
			// element.
			previousFlowElement = previousFlowElement ?? this;
			visitor.Visit(nextFlowElements, previousFlowElement);
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this FlowElement.</returns>
		/// $CompositePropertyVersion 7.5.6$
		public virtual FlowElement Clone() {
			return new FlowElement(this);
		}

		#endregion
	}
}
