/*
 * Holds a process graph as a list of flow elements plus the sequence flows that link them by
 * source and target UId, and serializes it to and from JSON. Every element built through
 * CreateFlowElement is subscribed to OnVisited. When a visitor reaches an element, the schema
 * answers with the targets of that element's outgoing flows, and Accept starts this walk from the
 * elements no flow points to. Deserialize fills a bare instance by reading the schema id,
 * parameter mappings, elements and flows in one property loop. The internal Add helpers build
 * elements and named flows for callers that construct a schema in code.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Newtonsoft.Json;
	using Norlelia.Common;


	public class FlowSchema : FlowElement
	{
		private const string ResourceManagerName = "Norlelia.Core";
		private const string SchemaUIdPropertyName = "IC1";

		/// <summary>
		/// Flow schema flow elements property name.
		/// </summary>
		private const string FlowElementsPropertyName = "IC2";

		/// <summary>
		/// Flow schema sequence flows property name.
		/// </summary>
		private const string SequenceFlowsPropertyName = "IC3";

		/// <summary>
		/// Parameter mappings property name.
		/// </summary>
		private const string ParameterMappingsPropertyName = "IC4";

		/// <summary>
		/// Parameters map details.
		/// </summary>
		/// <remarks>Key - Process parameter name.
		/// Value - Parameter details (<see cref="ProcessParameterInfo"/>).</remarks>
		public Dictionary<string, ProcessParameterInfo> ParametersMapInfo
		{ get; set; }

		/// <summary>
		/// Both lists only grow through Add, with no duplicate or UId check, so the Find methods
		/// return the first match.
		/// </summary>
		private readonly List<SequenceFlow> _sequenceFlows = new List<SequenceFlow>();

		private readonly List<FlowElement> _flowElements = new List<FlowElement>();

		/// <summary>
		/// Skips the argument checks so that Deserialize can fill the instance from stored data.
		/// </summary>
		private FlowSchema()
		{
			ParametersMapInfo = new Dictionary<string, ProcessParameterInfo>();
		}

		public FlowSchema(Guid schemaUId, string schemaName) : this()
		{
			if (schemaUId.IsEmpty()) {
				throw new ArgumentNullOrEmptyException(nameof(schemaUId));
			}
			if (string.IsNullOrEmpty(schemaName)) {
				throw new ArgumentNullOrEmptyException(nameof(schemaName));
			}
			// The schema's own UId is random on each construction and is distinct from SchemaId,
			// which identifies the process schema it was built for.
			UId = Guid.NewGuid();
			SchemaId = schemaUId;
			Name = schemaName;
		}

		public Guid SchemaId { get; internal set; }

		public IReadOnlyList<SequenceFlow> SequenceFlows => _sequenceFlows;

		public IReadOnlyList<FlowElement> FlowElements => _flowElements;

		private HashSet<Guid> GetTargetFlowElementUIds()
		{
			// A set gives constant-time lookups in GetStartFlowElements, and duplicate targets
			// collapse into one entry.
			return new HashSet<Guid>(SequenceFlows.Select(sequenceFlow => sequenceFlow.TargetFlowElementUId));
		}

		/// <summary>
		/// Start elements are those no sequence flow targets. It skips elements inside an event
		/// subprocess and those whose BpmnElementName is "SS" or "SM"; "SM" elements are reached
		/// instead from FlowIntermediateThrowMessage's visit handler. Example: flows A→B and B→C
		/// give the start set {A}.
		/// </summary>
		private IEnumerable<FlowElement> GetStartFlowElements()
		{
			var startFlowElements = new List<FlowElement>();
			HashSet<Guid> targetFlowElementUIds = GetTargetFlowElementUIds();
			foreach (var current in FlowElements) {
				if (current.IsUsedInEventSubProcess) {
					continue;
				}
				switch (current.BpmnElementName) {
					case "SS":
						continue;
					case "SM":
						continue;
				}
				if (!targetFlowElementUIds.Contains(current.UId)) {
					startFlowElements.Add(current);
				}
			}
			return startFlowElements;
		}

		private IEnumerable<FlowElement> GetNextFlowElements(FlowElement flowElement)
		{
			IEnumerable<SequenceFlow> sequenceFlows = FindSequenceFlowsBySourceUId(flowElement.UId);
			var nextFlowElements = new List<FlowElement>();
			foreach (var sequenceFlow in sequenceFlows) {
				// First throws InvalidOperationException when a flow's target UId is not among
				// FlowElements, so every flow target must be added before traversal.
				var nextFlowElement = FlowElements.First(item => item.UId == sequenceFlow.TargetFlowElementUId);
				nextFlowElements.Add(nextFlowElement);
			}
			return nextFlowElements;
		}

		/// <summary>
		/// This is the Visited handler for every element this schema creates or clones; it returns
		/// the targets of the element's outgoing flows in the order of SequenceFlows.
		/// </summary>
		private IEnumerable<FlowElement> OnVisited(FlowElement flowElement)
		{
			return GetNextFlowElements(flowElement);
		}

		/// <summary>
		/// Each element is wrapped in its own object inside the collection, so ReadFlowElements can
		/// read it back item by item.
		/// </summary>
		private void WriteFlowElements(Norlelia.Common.DataWriter dataWriter)
		{
			dataWriter.WriteStartCollection(FlowElementsPropertyName);
			foreach (FlowElement flowElement in FlowElements) {
				dataWriter.WriteStartObject();
				flowElement.WriteProperties(dataWriter);
				dataWriter.WriteFinishObject();
			}
			dataWriter.WriteFinishCollection();
		}

		private void WriteSequenceFlows(Norlelia.Common.DataWriter dataWriter)
		{
			dataWriter.WriteStartCollection(SequenceFlowsPropertyName);
			foreach (SequenceFlow sequenceFlow in SequenceFlows) {
				dataWriter.WriteStartObject();
				sequenceFlow.WriteProperties(dataWriter);
				dataWriter.WriteFinishObject();
			}
			dataWriter.WriteFinishCollection();
		}

		/// <summary>
		/// Each item starts with the element's BpmnElementName, which picks the concrete class. The
		/// do-while then passes that same property and every following one to ReadProperties until
		/// a property with an empty name ends the item.
		/// </summary>
		private void ReadFlowElements(Norlelia.Common.DataReader dataReader)
		{
			dataReader.ReadInto();
			while (dataReader.ReadNextCollectionItem()) {
				dataReader.ReadInto();
				var bpmnElementName = dataReader.GetStringValue();
				FlowElement flowElement = CreateFlowElement(bpmnElementName);
				do {
					flowElement.ReadProperties(dataReader);
					dataReader.Read();
				} while (!string.IsNullOrEmpty(dataReader.CurrentName));
				Add(flowElement);
				dataReader.ReadOut();
			}
			dataReader.ReadOut();
		}

		private void ReadSequenceFlows(Norlelia.Common.DataReader dataReader)
		{
			dataReader.ReadInto();
			while (dataReader.ReadNextCollectionItem()) {
				dataReader.ReadInto();
				var bpmnElementName = dataReader.GetStringValue();
				// Only "SF" and "CSF" are accepted; any other name throws
				// UnsupportedTypeException.
				SequenceFlow sequenceFlow = CreateSequenceFlow(bpmnElementName);
				do {
					sequenceFlow.ReadProperties(dataReader);
					dataReader.Read();
				} while (!string.IsNullOrEmpty(dataReader.CurrentName));
				Add(sequenceFlow);
				dataReader.ReadOut();
			}
			dataReader.ReadOut();
		}

		private SequenceFlow CreateSequenceFlow(string bpmnElementName)
		{
			switch (bpmnElementName) {
				case "SF":
					return new SequenceFlow();
				case "CSF":
					return new ConditionalSequenceFlow(this);
				default:
					throw new UnsupportedTypeException(bpmnElementName);
			}
		}

		/// <summary>
		/// Builds the name from both ends and adds the flow to the schema; the caller must set the
		/// source and target UIds.
		/// </summary>
		private ConditionalSequenceFlow CreateConditionalSequenceFlow(string sourceName, string targetName)
		{
			string name = GenerateSequenceFlowName(sourceName, targetName);
			ConditionalSequenceFlow conditionalSequenceFlow = CreateConditionalSequenceFlow(Guid.NewGuid(), name);
			Add(conditionalSequenceFlow);
			return conditionalSequenceFlow;
		}

		/// <summary>
		/// The gateway name joins both names; for example, source "A" and target "B" give
		/// "ABGateway".
		/// </summary>
		private FlowElement CreateExclusiveGateway(IFlowElement source, IFlowElement target)
		{
			var exclusiveGateway = CreateFlowElement(Guid.NewGuid(), source.Name + target.Name + "Gateway",
				"EG");
			Add(exclusiveGateway);
			return exclusiveGateway;
		}

		private string GenerateSequenceFlowName(string source, string target)
		{
			// Example: "A" and "B" give "From:A_To:B".
			return $"From:{source}_To:{target}";
		}

		#region Methods: Internal

		/// <summary>
		/// Adds a plain flow with a fresh UId and leaves its source and target UIds for the caller
		/// to set.
		/// </summary>
		internal SequenceFlow AddSequenceFlow(string sourceName, string targetName)
		{
			string name = GenerateSequenceFlowName(sourceName, targetName);
			SequenceFlow sequenceFlow = CreateSequenceFlow(Guid.NewGuid(), name);
			Add(sequenceFlow);
			return sequenceFlow;
		}

		internal FlowElement AddFlowElement(Guid uid, string name, string bpmnElementName)
		{
			FlowElement flowElement = CreateFlowElement(uid, name, bpmnElementName);
			Add(flowElement);
			return flowElement;
		}

		internal FlowElement AddUserTask(Guid uid, string name)
		{
			FlowElement userTask = AddFlowElement(uid, name, "UT");
			return userTask;
		}

		internal SequenceFlow AddSequenceFlow(IFlowElement source, IFlowElement target)
		{
			string name = GenerateSequenceFlowName(source.Name, target.Name);
			SequenceFlow sequenceFlow = CreateSequenceFlow(Guid.NewGuid(), name);
			sequenceFlow.SourceFlowElementUId = source.UId;
			sequenceFlow.TargetFlowElementUId = target.UId;
			Add(sequenceFlow);
			return sequenceFlow;
		}

		/// <summary>
		/// Places a new exclusive gateway between source and target: a plain flow runs from source
		/// to gateway, and a conditional flow runs from gateway to target and is returned. Example:
		/// A and B yield gateway "ABGateway" with flows "From:A_To:ABGateway" and
		/// "From:ABGateway_To:B".
		/// </summary>
		internal ConditionalSequenceFlow CreateConditionalSequenceFlowWithGateway(IFlowElement source,
			IFlowElement target)
		{
			FlowElement exclusiveGateway = CreateExclusiveGateway(source, target);
			SequenceFlow toExclusiveGateway = AddSequenceFlow(source.Name, exclusiveGateway.Name);
			toExclusiveGateway.SourceFlowElementUId = source.UId;
			toExclusiveGateway.TargetFlowElementUId = exclusiveGateway.UId;
			ConditionalSequenceFlow conditionalSequenceFlow =
				CreateConditionalSequenceFlow(exclusiveGateway.Name, target.Name);
			conditionalSequenceFlow.SourceFlowElementUId = exclusiveGateway.UId;
			conditionalSequenceFlow.TargetFlowElementUId = target.UId;
			return conditionalSequenceFlow;
		}
		
		/// <summary>
		/// Like the gateway variant, but it links source and target directly with one conditional
		/// flow.
		/// </summary>
		internal ConditionalSequenceFlow CreateConditionalSequenceFlow(IFlowElement source, IFlowElement target)
		{
			ConditionalSequenceFlow conditionalSequenceFlow = CreateConditionalSequenceFlow(source.Name, target.Name);
			conditionalSequenceFlow.SourceFlowElementUId = source.UId;
			conditionalSequenceFlow.TargetFlowElementUId = target.UId;
			return conditionalSequenceFlow;
		}

		internal FlowElement AddParallelGateway(string name)
		{
			FlowElement parallelGateway = CreateFlowElement(Guid.NewGuid(), name, "PG");
			Add(parallelGateway);
			return parallelGateway;
		}
		
		#endregion

		#region Methods : Public

		public static FlowSchema Deserialize(string serializedValue)
		{
			// Null or empty input throws ArgumentNullOrEmptyException before any parsing.
			if (string.IsNullOrEmpty(serializedValue)) {
				throw new ArgumentNullOrEmptyException(nameof(serializedValue));
			}
			var flowSchema = new FlowSchema();
			using (var textReader = new StringReader(serializedValue)) {
				using (var dataReader = new JsonDataReader(textReader)) {
					// Enters the root object written by Serialize before its properties are read.
					dataReader.Read();
					dataReader.ReadInto();
					flowSchema.ReadProperties(dataReader);
				}
			}
			return flowSchema;
		}

		public override void ReadProperties(DataReader dataReader)
		{
			// Loops over the properties of the current object. The base handles the common ones
			// and the switch handles schema ones; names neither handles are passed over, and a
			// property with an empty name ends the loop.
			do {
				base.ReadProperties(dataReader);
				switch (dataReader.CurrentName) {
					case ParameterMappingsPropertyName:
						ParametersMapInfo =
							dataReader.GetSerializableObjectValue<Dictionary<string, ProcessParameterInfo>>();
						break;
					case SchemaUIdPropertyName:
						SchemaId = dataReader.GetGuidValue();
						break;
					case FlowElementsPropertyName:
						ReadFlowElements(dataReader);
						break;
					case SequenceFlowsPropertyName:
						ReadSequenceFlows(dataReader);
						break;
				}
				dataReader.Read();
			} while (StringUtilities.IsNotNullOrEmpty(dataReader.CurrentName));
		}

		public override void WriteProperties(Norlelia.Common.DataWriter dataWriter)
		{
			base.WriteProperties(dataWriter);
			dataWriter.WriteValue(SchemaUIdPropertyName, SchemaId, Guid.Empty);
			dataWriter.WriteSerializableObjectValue(ParameterMappingsPropertyName, ParametersMapInfo, null);
			WriteFlowElements(dataWriter);
			WriteSequenceFlows(dataWriter);
		}

		/// <summary>
		/// Visiting starts from all start elements at once; previousFlowElement is passed through
		/// unchanged and defaults to null.
		/// </summary>
		public override void Accept(FlowVisitor visitor, FlowElement previousFlowElement = null)
		{
			IEnumerable<FlowElement> startFlowElements = GetStartFlowElements();
			visitor.Visit(startFlowElements, previousFlowElement);
		}

		/// <summary>
		/// The Find methods return null when nothing matches, while the Get variants throw
		/// ItemNotFoundException instead.
		/// </summary>
		public FlowElement FindFlowElement(string name)
		{
			return FlowElements.FirstOrDefault(flowElement => flowElement.Name == name);
		}

		public FlowElement FindFlowElement(Guid uid)
		{
			return FlowElements.FirstOrDefault(flowElement => flowElement.UId == uid);
		}

		public FlowElement GetFlowElement(string name)
		{
			FlowElement flowElement = FindFlowElement(name);
			if (flowElement == null) {
				throw new ItemNotFoundException(new LocalizableString(ResourceManagerName,
					"MetaItemCollection.Exception.ItemNotFoundBy.Name"), name);
			}
			return flowElement;
		}

		public FlowElement GetFlowElement(Guid uid)
		{
			FlowElement flowElement = FindFlowElement(uid);
			if (flowElement == null) {
				throw new ItemNotFoundException(new LocalizableString(ResourceManagerName,
					"MetaItemCollection.Exception.ItemNotFoundBy.UId"), uid.ToString());
			}
			return flowElement;
		}

		public void Add(FlowElement flowElement)
		{
			_flowElements.Add(flowElement);
		}

		public void Add(SequenceFlow sequenceFlow)
		{
			_sequenceFlows.Add(sequenceFlow);
		}

		/// <summary>
		/// Elements that report UseClonedInstance, such as FlowParallelGateway, get a fresh clone
		/// subscribed to OnVisited on each call. State such as gateway tokens therefore lives on
		/// the clone rather than on the element stored in FlowElements. All other elements are
		/// returned as they are.
		/// </summary>
		public FlowElement GetFlowElementInstance(FlowElement flowElement)
		{
			flowElement.CheckArgumentNull(nameof(flowElement));
			FlowElement resultFlowElement;
			if (flowElement.UseClonedInstance) {
				resultFlowElement = flowElement.Clone();
				resultFlowElement.SubscribeOnVisited(OnVisited);
			} else {
				resultFlowElement = flowElement;
			}
			return resultFlowElement;
		}

		/// <summary>
		/// Any name not listed gives a plain FlowElement carrying that name. Every result is
		/// subscribed to OnVisited but is not added to the schema.
		/// </summary>
		public FlowElement CreateFlowElement(string bpmnElementName)
		{
			FlowElement flowElement;
			switch (bpmnElementName) {
				case "EG":
					flowElement = new FlowExclusiveGateway(this);
					break;
				case "PG":
					flowElement = new FlowParallelGateway(this);
					break;
				case "IG":
					flowElement = new FlowInclusiveGateway(this);
					break;
				case "SM":
					flowElement = new FlowStartMessage(this);
					break;
				case "ITM":
					flowElement = new FlowIntermediateThrowMessage(this);
					break;
				case "ICM":
					flowElement = new FlowIntermediateCatchMessage(this);
					break;
				default:
					flowElement = new FlowElement(this, bpmnElementName);
					break;
			}
			flowElement.SubscribeOnVisited(OnVisited);
			return flowElement;
		}

		/// <summary>
		/// The element is created but not added; callers must call Add, as AddFlowElement does.
		/// </summary>
		public FlowElement CreateFlowElement(Guid uid, string name, string bpmnElementName)
		{
			FlowElement flowElement = CreateFlowElement(bpmnElementName);
			flowElement.UId = uid;
			flowElement.Name = name;
			return flowElement;
		}

		/// <summary>
		/// This always creates a plain SequenceFlow; as with the conditional factory below, the
		/// flow is not added to the schema.
		/// </summary>
		public SequenceFlow CreateSequenceFlow(Guid uid, string name)
		{
			var sequenceFlow = new SequenceFlow();
			sequenceFlow.UId = uid;
			sequenceFlow.Name = name;
			return sequenceFlow;
		}

		public ConditionalSequenceFlow CreateConditionalSequenceFlow(Guid uid, string name)
		{
			var conditionalSequenceFlow = new ConditionalSequenceFlow(this);
			conditionalSequenceFlow.UId = uid;
			conditionalSequenceFlow.Name = name;
			return conditionalSequenceFlow;
		}

		public SequenceFlow FindSequenceFlow(string name)
		{
			return SequenceFlows.FirstOrDefault(sequenceFlow => sequenceFlow.Name == name);
		}

		public SequenceFlow FindSequenceFlow(Guid uid)
		{
			return SequenceFlows.FirstOrDefault(sequenceFlow => sequenceFlow.UId == uid);
		}

		public FlowElement GetSequenceFlow(Guid uid)
		{
			SequenceFlow sequenceFlow = FindSequenceFlow(uid);
			if (sequenceFlow == null) {
				throw new ItemNotFoundException(new LocalizableString(ResourceManagerName,
					"MetaItemCollection.Exception.ItemNotFoundBy.UId"), uid.ToString());
			}
			return sequenceFlow;
		}

		/// <summary>
		/// Returns a lazy query over the live list, so enumerating it later also sees flows added
		/// in between.
		/// </summary>
		public IEnumerable<SequenceFlow> FindSequenceFlowsByTargetUId(Guid targetFlowElementUId)
		{
			return SequenceFlows
				.Where(sequenceFlow => sequenceFlow.TargetFlowElementUId == targetFlowElementUId);
		}

		public IEnumerable<SequenceFlow> FindSequenceFlowsBySourceUId(Guid sourceFlowElementUId)
		{
			return SequenceFlows
				.Where(sequenceFlow => sequenceFlow.SourceFlowElementUId == sourceFlowElementUId);
		}

		public string Serialize()
		{
			using (var textWriter = new StringWriter()) {
				using (var dataWriter = new JsonDataWriter(DataWriterSettings, textWriter)) {
					dataWriter.WriteStartObject(nameof(FlowSchema));
					WriteProperties(dataWriter);
					dataWriter.WriteFinishObject();
				}
				return textWriter.ToString();
			}
		}

		#endregion

	}

}
