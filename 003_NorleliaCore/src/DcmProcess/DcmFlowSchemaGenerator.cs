/*
 * Turns a DcmSchema into an executable FlowSchema. It lays out a start signal feeding a stages
 * gateway, plus an intermediate catch signal that loops to itself and also leads to that gateway.
 * Each stage gets a conditional branch holding its elements, and elements with conditions lead
 * through their own gateways to change-stage user tasks. A default stage and a terminate event fed
 * by final stages complete the flow. Generate calls the builders in a fixed order because later
 * steps read UIds that earlier steps store in a shared DcmFlowSchemaInfo, or find elements by name
 * that earlier steps created. The result carries parameter mappings that point RecordId parameters
 * at the start signal's RecordId.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Process;
	using Norlelia.Core.Process.Configuration;
	using Newtonsoft.Json.Linq;

	internal class DcmFlowSchemaGenerator : BaseFlowSchemaGenerator<DcmSchema>
	{

		#region Constructors: Public

		public DcmFlowSchemaGenerator(DcmSchema dcmSchema) : base(dcmSchema) {
			// The extra converter is placed at the front of the converter list and expands entity
			// column value macros relative to the start signal's RecordId map path.
			BaseExpressionConvertors.Insert(0, new ExpressionConverter(
				(UserConnection connection, StringBuilder builder) => {
					string tableColumnPath =
						GeneratorUtilities.GetRecordIdSchemaParameterMapPath(Schema.StartSignal);
					GeneratorUtilities.ConvertToCodeEntityColumnValueMacros(
						connection, builder, tableColumnPath);
				}));
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Builds a comparison between the record's stage column macro and a Guid literal. Each
		/// tripled brace pair yields one literal brace around the value, so schema a, column c and
		/// stage s give [#ColumnValue.{a}.{c}#] == new Guid("s").
		/// </summary>
		private static string GetStageTransitionCondition(Guid entitySchemaUId, Guid columnUId, Guid stageRecordId) {
			string tempTransitionExpression =
				$"[#ColumnValue.{{{entitySchemaUId}}}.{{{columnUId}}}#]";
			return $"{tempTransitionExpression} == new Guid(\"{stageRecordId}\")";
		}

		/// <summary>
		/// For example, "Stage1" and "End" give "From:Stage1_To:End".
		/// </summary>
		private static string GetSequenceFlowName(string fromElementName, string toElementName) {
			return $"From:{fromElementName}_To:{toElementName}";
		}
		
		/// <summary>
		/// AfterRequired keeps only Required elements, and AfterAll keeps every element. Any other
		/// transition type yields an empty list, which makes GetCanAddStageTransition return false.
		/// The Where result is lazy and is evaluated again on each enumeration.
		/// </summary>
		private static IEnumerable<DcmSchemaElement> GetStageTransitionElements(DcmSchemaStage stage) {
			switch (stage.TransitionType) {
				case TransitionType.AfterRequired:
					return stage.Elements.Where(element => element.RequiredType == RequiredType.Required);
				case TransitionType.AfterAll:
					return stage.Elements;
				default:
					return new List<DcmSchemaElement>();
			}
		}

		/// <summary>
		/// Returns the new element's UId so callers can store it in DcmFlowSchemaInfo and wire
		/// flows to it.
		/// </summary>
		private Guid AddSignal(FlowSchema flowSchema, IFlowElementFactory signalFactory) {
			FlowElement signalElement = signalFactory.CreateFlowElement(flowSchema);
			flowSchema.Add(signalElement);
			return signalElement.UId;
		}

		private void AddSequenceFlow(FlowSchema flowSchema, string name, Guid sourceFlowElementUId,
				Guid targetFlowElementUId) {
			SequenceFlow seqFlow = flowSchema.CreateSequenceFlow(Guid.NewGuid(), name);
			seqFlow.SourceFlowElementUId = sourceFlowElementUId;
			seqFlow.TargetFlowElementUId = targetFlowElementUId;
			flowSchema.Add(seqFlow);
		}
		
		private ConditionalSequenceFlow AddConditionalSequenceFlow(
				FlowSchema flowSchema, string name, Guid sourceElementUId, Guid targetElementUId) {
			var seqFlow = flowSchema.CreateConditionalSequenceFlow(Guid.NewGuid(), name);
			seqFlow.SourceFlowElementUId = sourceElementUId;
			seqFlow.TargetFlowElementUId = targetElementUId;
			flowSchema.Add(seqFlow);
			return seqFlow;
		}

		private void AddStartSignal(FlowSchema flowSchema, DcmFlowSchemaInfo flowSchemaInfo) {
			flowSchemaInfo.StartSignalUId = AddSignal(flowSchema, Schema.StartSignal);
		}

		/// <summary>
		/// Reads GatewayUId, so AddStagesGateway must run first. Otherwise the last flow targets
		/// Guid.Empty. The second flow makes the catch signal loop back to itself.
		/// </summary>
		private void AddIntermediateCatchSignal(FlowSchema flowSchema, DcmFlowSchemaInfo flowSchemaInfo) {
			flowSchemaInfo.IntermediateCatchSignalUId = AddSignal(flowSchema, Schema.IntermediateCatchSignal);
			AddSequenceFlow(flowSchema, "StartSignalToIntermediateCatchSignal",
				flowSchemaInfo.StartSignalUId, flowSchemaInfo.IntermediateCatchSignalUId);
			AddSequenceFlow(flowSchema, "IntermediateCatchSignalToIntermediateCatchSignal",
				flowSchemaInfo.IntermediateCatchSignalUId, flowSchemaInfo.IntermediateCatchSignalUId);
			AddSequenceFlow(flowSchema, "IntermediateCatchSignalToGateway", flowSchemaInfo.IntermediateCatchSignalUId,
				flowSchemaInfo.GatewayUId);
		}

		/// <summary>
		/// The gateway's UId is stored so stages, the default stage and the catch signal can all
		/// branch from it.
		/// </summary>
		private void AddStagesGateway(FlowSchema flowSchema, DcmFlowSchemaInfo flowSchemaInfo) {
			Guid gatewayUId = Guid.NewGuid();
			const string gatewayElementCode = "EG";
			FlowElement gateway = flowSchema.CreateFlowElement(gatewayUId, "DcmStagesGateway",
				gatewayElementCode);
			flowSchemaInfo.GatewayUId = gatewayUId;
			flowSchema.Add(gateway);
		}

		/// <summary>
		/// For each stage, this adds the stage element and a conditional flow from the stages
		/// gateway. That flow fires when the record's stage column equals the stage's
		/// StageRecordId. The stage's elements and transitions are then added, so every stage
		/// element exists before AddChangeStageByConditions runs.
		/// </summary>
		private void AddStages(FlowSchema flowSchema, DcmFlowSchemaInfo schemaInfo) {
			foreach (DcmSchemaStage stage in Schema.Stages) {
				FlowElement stageElement = stage.CreateFlowElement(flowSchema);
				flowSchema.Add(stageElement);
				string sequenceFlowName = $"FlowToStage:{stage.UId}";
				var sequence = AddConditionalSequenceFlow(
					flowSchema, sequenceFlowName, schemaInfo.GatewayUId, stageElement.UId);
				sequence.ExpressionText = GetStageTransitionCondition(
						Schema.EntitySchemaUId, Schema.StageColumnUId, stage.StageRecordId);
				AddStageElements(flowSchema, stage);
			}
		}

		/// <summary>
		/// Only a null Conditions value excludes an element here. AddStageTransitions, by contrast,
		/// treats empty strings like null.
		/// </summary>
		private IEnumerable<DcmSchemaElement> GetElementsWithConditions() {
			return Schema.Stages.SelectMany(stage => stage.Elements
				.Where(element => element.Conditions != null));
		}

		/// <summary>
		/// Wires the element into a new exclusive gateway. It then looks up by name the parallel
		/// gateway that AddStageTransitions creates, named as the stage name plus the transition
		/// task name. When that gateway exists, the conditions gateway also flows into it. This is
		/// how elements with conditions join the stage transition, since AddStageTransitions skips
		/// them.
		/// </summary>
		private FlowElement AddConditionsGateway(FlowSchema flowSchema, DcmSchemaElement element) {
			const string gatewayElementCode = "EG";
			FlowElement gateway = flowSchema.CreateFlowElement(Guid.NewGuid(), "Gateway" + element.Name,
				gatewayElementCode);
			flowSchema.Add(gateway);
			flowSchema.AddSequenceFlow(element, gateway);
			string transitionUserTaskName = Schema.Stages.GetByUId(element.ContainerUId).Name
				+ Schema.DcmStageTransitionUserTask.Name;
			FlowElement transitionElement = flowSchema.FindFlowElement(transitionUserTaskName);
			if (transitionElement != null) {
				flowSchema.AddSequenceFlow(gateway, transitionElement);
			}
			return gateway;
		}

		/// <summary>
		/// Conditions must parse as a JSON array of objects, each with a nextStageId. For each
		/// object, the matching change-stage user task is looked up in SystemElements by a name
		/// built from the element UId and next stage id. The task is added, and a conditional flow
		/// from the gateway reaches it. Extra process parameters are filled in on that flow.
		/// </summary>
		private void AddChangeStageElements(FlowSchema flowSchema, DcmSchemaElement element) {
			FlowElement gateway = AddConditionsGateway(flowSchema, element);
			foreach (JObject condition in JArray.Parse(element.Conditions)) {
				var nextStageId = new Guid(condition["nextStageId"].ToString());
				string taskName = FlowSchemaGeneratorUtilities.GetDcmChangeStageUserTaskName(element.UId, nextStageId);
				DcmSchemaChangeStageUserTask task = Schema.SystemElements.GetByName(taskName);
				flowSchema.AddUserTask(task.UId, task.Name);
				string flowName = $"From_{gateway.Name}_To_{task.Name}";
				ConditionalSequenceFlow flow = AddConditionalSequenceFlow(flowSchema, flowName, gateway.UId, task.UId);
				flow.ExpressionText = GetChangeStageFlowConditionExpression(element, condition);
				FillExtraParameters(ExtraProcessParameters, flow);
			}
		}

		/// <summary>
		/// A resultFormula's value is used verbatim as the expression. Without one, the element's
		/// result parameter macro is compared with the resultId as a Guid.
		/// </summary>
		private string GetChangeStageFlowConditionExpression(DcmSchemaElement element, JObject condition) {
			string conditionExpression;
			JToken resultFormula = condition["resultFormula"];
			if (resultFormula != null) {
				conditionExpression = resultFormula["value"].ToString();
			} else {
				ProcessSchemaParameter resultParameter = element.Parameters.GetResultParameter();
				string resultParameterMacros =
					FlowSchemaGeneratorUtilities.GetSchemaParameterValueMacros(element.UId, resultParameter.UId);
				JToken conditionResult = condition["resultId"];
				conditionExpression = $"{resultParameterMacros} == new Guid(\"{conditionResult}\")";
			}
			return conditionExpression;
		}

		private void AddChangeStageByConditions(FlowSchema flowSchema) {
			CollectionUtilities.ForEach(GetElementsWithConditions(), (element) => {
				AddChangeStageElements(flowSchema, element);
			});
		}

		/// <summary>
		/// The default stage gets a plain, unconditional flow from the stages gateway.
		/// </summary>
		private void AddDefaultStage(FlowSchema flowSchema, DcmFlowSchemaInfo schemaInfo) {
			FlowElement defaultStageElement = Schema.DefaultStage.CreateFlowElement(flowSchema);
			flowSchema.Add(defaultStageElement);
			AddSequenceFlow(flowSchema, "FlowToDefaultStage", schemaInfo.GatewayUId, defaultStageElement.UId);
		}

		/// <summary>
		/// Elements are added before their transitions because the transition steps connect to them
		/// by UId.
		/// </summary>
		private void AddStageElements(FlowSchema flowSchema, DcmSchemaStage stage) {
			foreach (DcmSchemaElement element in stage.Elements) {
				FlowElement flowElement = element.CreateFlowElement(flowSchema);
				flowSchema.Add(flowElement);
			}
			AddStageTransitions(stage, flowSchema);
			AddElementsTransitions(stage, flowSchema);
		}

		/// <summary>
		/// Every element gets a transition, using a generated default one when none is configured.
		/// A non-default transition's flow gets the same condition used to enter the stage.
		/// </summary>
		private void AddElementsTransitions(DcmSchemaStage stage, FlowSchema flowSchema) {
			foreach (DcmSchemaElement element in stage.Elements) {
				DcmSchemaElementTransition transition = ForceGetTransition(element.UId);
				var sequenceFlow = transition.CreateFlowElement(flowSchema) as ConditionalSequenceFlow;
				if (!transition.IsDefault) {
					sequenceFlow.ExpressionText = GetStageTransitionCondition(Schema.EntitySchemaUId,
						Schema.StageColumnUId, stage.StageRecordId);
				}
			}
		}

		/// <summary>
		/// A transition is possible only when the stage is not the last one and has an outgoing
		/// connection to a stage later in the list. It must also have at least one transition
		/// element. For stages A, B and C, B connected only to A fails, but B connected to C
		/// passes. The last check still depends on the stage's TransitionType.
		/// </summary>
		private bool GetCanAddStageTransition(DcmSchemaStage stage) {
			BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaStage> stages = Schema.Stages;
			if (stages.Last() == stage) {
				return false;
			}
			IEnumerable<DcmSchemaStageConnection> stageTransitionConnections = Schema.StageConnections.Connections
				.Where(item => item.Source == stage.UId);
			if (stageTransitionConnections.IsEmpty()) {
				return false;
			}
			int currentStagePosition = stages.IndexOf(stage);
			bool isConnectedToSubsequentStage = stageTransitionConnections
				.Any(item => stages.IndexOf(stages.GetByUId(item.Target)) > currentStagePosition);
			if (!isConnectedToSubsequentStage) {
				return false;
			}
			if (GetStageTransitionElements(stage).IsEmpty()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Creates the shared transition user task, and a parallel gateway named stage name plus
		/// task name that leads to it. Transition elements without conditions flow into the gateway
		/// directly, while elements with conditions reach it through AddConditionsGateway.
		/// </summary>
		private void AddStageTransitions(DcmSchemaStage stage, FlowSchema flowSchema) {
			if (GetCanAddStageTransition(stage)) {
				DcmSchemaStageTransitionUserTask task = Schema.DcmStageTransitionUserTask;
				flowSchema.AddUserTask(task.UId, task.Name);
				FlowElement gateway = flowSchema.AddParallelGateway(stage.Name + task.Name);
				flowSchema.AddSequenceFlow(gateway, task);
				foreach (DcmSchemaElement element in GetStageTransitionElements(stage)) {
					if (element.Conditions.IsNullOrEmpty()) {
						flowSchema.AddSequenceFlow(element, gateway);
					}
				}
			}
		}

		private ProcessSchemaParameter GetRecordIdParameter(IParametrizedProcessSchemaElement element) {
			return element.ForceGetParameters().GetByName("RecordId");
		}

		/// <summary>
		/// The element's RecordId is set to a mapping whose value is the start signal's parameter
		/// path. The result is keyed by the element's own parameter path, and it replaces any entry
		/// already under that key.
		/// </summary>
		private void AddElementRecordIdMapping(IParametrizedProcessSchemaElement element,
				Dictionary<string, ProcessParameterInfo> mapInfo, string mappingPath) {
			ProcessSchemaParameter parameter = GetRecordIdParameter(element);
			ProcessParameterInfo parameterInfo = FlowSchemaGeneratorUtilities.CreateProcessParameterInfo(parameter);
			parameterInfo.Source = ProcessSchemaParameterValueSource.Mapping;
			parameterInfo.InitialSource = ProcessSchemaParameterValueSource.Mapping;
			parameterInfo.Value = mappingPath;
			parameterInfo.InitialValue = mappingPath;
			string parameterPath = FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameter.UId,
				element.UId);
			mapInfo[parameterPath] = parameterInfo;
		}

		/// <summary>
		/// Registers the start signal's RecordId with its unmodified info. The returned path
		/// becomes the mapping value for other elements' RecordId.
		/// </summary>
		private string AddStartSignalRecordIdMappingPath(Dictionary<string, ProcessParameterInfo> mapInfo) {
			ProcessSchemaStartSignalEvent startSignal = Schema.StartSignal;
			ProcessSchemaParameter parameter = GetRecordIdParameter(startSignal);
			string parameterPath = FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameter.UId,
				startSignal.UId);
			mapInfo[parameterPath] = FlowSchemaGeneratorUtilities.CreateProcessParameterInfo(parameter);
			return parameterPath;
		}

		/// <summary>
		/// Elements without a result parameter add nothing.
		/// </summary>
		private void AddElementResultParameterMapping(DcmSchemaElement element, Dictionary<string, ProcessParameterInfo> mapInfo) {
			ProcessSchemaParameter resultParameter = element.Parameters.GetResultParameter();
			if (resultParameter != null) {
				string parameterPath = FlowSchemaGeneratorUtilities.GetProcessParameterPath(
					resultParameter.UId, element.UId);
				mapInfo[parameterPath] =
					FlowSchemaGeneratorUtilities.CreateProcessParameterInfo(resultParameter);
			}
		}

		private void AddDcmConditionsMapping(Dictionary<string, ProcessParameterInfo> mapInfo) {
			CollectionUtilities.ForEach(GetElementsWithConditions(), (element) => {
				AddElementResultParameterMapping(element, mapInfo);
			});

		}

		/// <summary>
		/// The start signal's entry comes first because its path is the source for every RecordId
		/// mapping that follows.
		/// </summary>
		private void GenerateDcmParameterMappings(Dictionary<string, ProcessParameterInfo> mapInfo) {
			string mappingPath = AddStartSignalRecordIdMappingPath(mapInfo);
			AddElementRecordIdMapping(Schema.IntermediateCatchSignal, mapInfo, mappingPath);
			AddElementRecordIdMapping(Schema.DcmStageTransitionUserTask, mapInfo, mappingPath);
			CollectionUtilities.ForEach(Schema.SystemElements, element => {
				AddElementRecordIdMapping(element, mapInfo, mappingPath);
			});
			AddDcmConditionsMapping(mapInfo);
		}

		/// <summary>
		/// TerminateEventUId must be stored before AddStageTermination, which targets it.
		/// </summary>
		private void AddTerminateEvent(FlowSchema flowSchema, DcmFlowSchemaInfo flowSchemaInfo) {
			FlowElement terminateEventElement = Schema.TerminateEvent.CreateFlowElement(flowSchema);
			flowSchema.Add(terminateEventElement);
			flowSchemaInfo.TerminateEventUId = terminateEventElement.UId;
		}

		/// <summary>
		/// A stage with no elements flows straight from its stage UId to the terminate event.
		/// Otherwise, a parallel gateway named FlowParallelGateway plus the stage name joins all of
		/// the stage's elements and then leads to the terminate event.
		/// </summary>
		private void AddStageTermination(FlowSchema flowSchema, DcmFlowSchemaInfo flowSchemaInfo, DcmSchemaStage stage) {
			if (CollectionUtilities.IsEmpty(stage.Elements)) {
				string stageToTerminateEventSequenceFlowName
					= GetSequenceFlowName(stage.Name, Schema.TerminateEvent.Name);
				AddSequenceFlow(flowSchema, stageToTerminateEventSequenceFlowName,
					stage.UId, flowSchemaInfo.TerminateEventUId);
				return;
			}
			FlowElement parallelGateway = flowSchema.CreateFlowElement("PG");
			parallelGateway.UId = Guid.NewGuid();
			parallelGateway.Name = "FlowParallelGateway" + stage.Name;
			flowSchema.Add(parallelGateway);
			string parallelGatewayToTerminateEventSequenceFlowName
				= GetSequenceFlowName(parallelGateway.Name, Schema.TerminateEvent.Name);
			AddSequenceFlow(flowSchema, parallelGatewayToTerminateEventSequenceFlowName,
				parallelGateway.UId, flowSchemaInfo.TerminateEventUId);
			foreach (DcmSchemaElement element in stage.Elements) {
				var elementToParallelGatewaySequenceFlowName = GetSequenceFlowName(element.Name, parallelGateway.Name);
				AddSequenceFlow(flowSchema, elementToParallelGatewaySequenceFlowName, element.UId,
					parallelGateway.UId);
			}
		}

		/// <summary>
		/// With no stages, no terminate event is created at all. Only stages that
		/// Schema.GetIsFinalStage accepts are connected to it.
		/// </summary>
		private void AddCaseTermination(FlowSchema flowSchema, DcmFlowSchemaInfo flowSchemaInfo) {
			IList<DcmSchemaStage> stages = Schema.Stages;
			if (CollectionUtilities.IsEmpty(stages)) {
				return;
			}
			AddTerminateEvent(flowSchema, flowSchemaInfo);
			foreach (DcmSchemaStage stage in stages) {
				if (Schema.GetIsFinalStage(stage)) {
					AddStageTermination(flowSchema, flowSchemaInfo, stage);
				}
			}
		}

		/// <summary>
		/// The fallback transition gets a fresh UId on each call and is not added to
		/// Schema.Transitions here.
		/// </summary>
		private DcmSchemaElementTransition ForceGetTransition(Guid elementUId) {
			DcmSchemaElementTransition transition = Schema.Transitions.Find(item => item.ElementUId.Equals(elementUId));
			if (transition == null) {
				return new DefaultDcmSchemaElementTransition() {
					UId = Guid.NewGuid(),
					ElementUId = elementUId,
					ParentMetaSchema = Schema
				};
			} else {
				return transition;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// DCM mappings are written into the base dictionary, so they overwrite base entries that
		/// share a path.
		/// </summary>
		internal override Dictionary<string, ProcessParameterInfo> GenerateProcessParameterMappings() {
			Dictionary<string, ProcessParameterInfo> mapInfo = base.GenerateProcessParameterMappings();
			GenerateDcmParameterMappings(mapInfo);
			return mapInfo;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Order matters here: the gateway must exist before the catch signal, and stages must
		/// exist before condition gateways look them up by name. Termination comes after stages
		/// because it links their elements.
		/// </summary>
		public override FlowSchema Generate() {
			var flowSchema = new FlowSchema(Schema.Id, Schema.Name);
			var flowSchemaInfo = new DcmFlowSchemaInfo();

			AddStartSignal(flowSchema, flowSchemaInfo);
			AddStagesGateway(flowSchema, flowSchemaInfo);

			AddIntermediateCatchSignal(flowSchema, flowSchemaInfo);

			AddSequenceFlow(flowSchema, "StartSignalToDcmStagesGateway",
				flowSchemaInfo.StartSignalUId, flowSchemaInfo.GatewayUId);

			AddStages(flowSchema, flowSchemaInfo);

			AddChangeStageByConditions(flowSchema);

			AddDefaultStage(flowSchema, flowSchemaInfo);

			AddCaseTermination(flowSchema, flowSchemaInfo);

			flowSchema.ParametersMapInfo = GenerateProcessParameterMappings();
			return flowSchema;
		}

		#endregion

		#region Nested classes: Private

		/// <summary>
		/// Carries UIds between build steps within one Generate call. Any value not yet set is
		/// Guid.Empty.
		/// </summary>
		private class DcmFlowSchemaInfo
		{

			#region Properties: Public

			public Guid IntermediateCatchSignalUId {
				get;
				set;
			}

			public Guid StartSignalUId {
				get;
				set;
			}

			public Guid GatewayUId {
				get;
				set;
			}

			public Guid TerminateEventUId {
				get;
				set;
			}

			#endregion

		}

		#endregion

	}

}
