/*
 * Builds a process flow schema for one fire time out of a campaign schema. Generate first picks
 * the transitions due at that time, the elements tied to them and the elements that are always
 * needed. It then prunes their links to anything outside that set. Next it lays them out in order:
 * start signal, audience elements, post-transition elements, everything whose predecessors are
 * already placed, and finally a terminate signal. Gateways are inserted wherever one element fans
 * out to several or several join into one. Pruned links are recorded as undo actions and put back
 * at the end of Generate and again before the next fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Core.Process;
using Norlelia.Common;

namespace Norlelia.Core.Campaign
{
	using static Guid;

	/// <summary>
	/// Generate calls on one instance share CurrentSchemaElements and the undo list, and each call
	/// overwrites both.
	/// </summary>
	internal class CampaignFlowSchemaGenerator: BaseFlowSchemaGenerator<CampaignSchema>
	{
		#region Constructors: Public

		public CampaignFlowSchemaGenerator(CampaignSchema campaignSchema)
			:base(campaignSchema)
			{}
		
		#endregion
		
		#region Properties: Protected

		/// <summary>
		/// Created on first access with its parent set to the same schema.
		/// FillCurrentSchemaElements clears and refills it on each generation, and the Append
		/// methods read from it.
		/// </summary>
		protected FlowElementCollection CurrentSchemaElements {
			get => _currentSchemaElements ??= new FlowElementCollection(Schema) { ParentMetaSchema = Schema };
		}
		private FlowElementCollection _currentSchemaElements;
		/// <summary>
		/// Holds one undo action per element pruned by ClearRedundantDependencies.
		/// RestoreDependencies empties it after running them.
		/// </summary>
		private readonly List<Action> _dependencyRestorers = new List<Action>();

		#endregion

		#region Methods: Private
		
		/// <summary>
		/// Runs the undo actions in the order they were added, then clears the list so a second
		/// call does nothing.
		/// </summary>
		private void RestoreDependencies() {
			_dependencyRestorers.ForEach(restore => restore());
			_dependencyRestorers.Clear();
		}

		/// <summary>
		/// Restoring first matters because links pruned by a previous run must be whole again
		/// before the new selection reads Incomings and Outgoings.
		/// </summary>
		private void FillCurrentSchemaElements(DateTime currentFireTime) {
			RestoreDependencies();
			var currentTimeTransitions = GetCurrentTransitions(currentFireTime);
			var currentSchemaElements = GetCurrentSchemaElements(currentTimeTransitions);
			var requiredElements = GetRequiredElements();
			// Distinct drops elements reached twice; for example, an AddAudience element feeding
			// two due transitions appears twice in the concatenation.
			var preperedList = currentSchemaElements.Concat(requiredElements).Distinct();
			ClearRedundantDependencies(preperedList);
			CurrentSchemaElements.Clear();
			CurrentSchemaElements.AddRange(preperedList);
		}

		/// <summary>
		/// Сравнивает элементы схемы, которые попадают под критерии фильтрации
		/// с зависимостями каждого из этих элементов, удаляет из каждой зависимости те элементы,
		/// которые отличаются от элементов, попавших под критерии фильтрации
		/// </summary>
		/// <param name="preperedList">
		/// Список элементов схемы, которые попадают под критерии фильтрации
		/// </param>
		private void ClearRedundantDependencies(IEnumerable<CampaignSchemaElement> preperedList) {
			if (preperedList == null || preperedList.IsEmpty()) {
				return;
			}
			// The element objects come from the schema itself, so removing links here changes the
			// shared schema elements, not copies, until RestoreDependencies puts them back.
			foreach (var item in preperedList) {
				// These are links whose UId matches no selected element; an element with incomings
				// A and B where only A is selected loses B.
				var incomings = item.Incomings
					.Where(x => preperedList.All(y => y.UId != x.UId))
					.ToList();
				var outgoings = item.Outgoings
					.Where(x => preperedList.All(y => y.UId != x.UId))
					.ToList();
				var originalIncomings = item.Incomings.ToList();
				var originalOutgoings = item.Outgoings.ToList();
				// The snapshot is taken before pruning. The undo action empties both lists and
				// re-adds the snapshot in its original order.
				_dependencyRestorers.Add(() => {
					item.Incomings.RemoveRange(item.Incomings.ToList());
					originalIncomings.ForEach(x => item.Incomings.Add(x));
					item.Outgoings.RemoveRange(item.Outgoings.ToList());
					originalOutgoings.ForEach(x => item.Outgoings.Add(x));
				});
				
				item.Incomings.RemoveRange(incomings);
				item.Outgoings.RemoveRange(outgoings);
			}
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, this selects every MoveAudience element plus
		/// StartEvent elements with no incoming and no outgoing links, whatever the fire time.
		/// </summary>
		private IEnumerable<CampaignSchemaElement> GetRequiredElements() {
			return Schema.FlowElements.Where(x =>
				x.ElementType == CampaignSchemaElementType.MoveAudience ||
				x.ElementType == CampaignSchemaElementType.StartEvent && x.Incomings.IsEmpty()
				&& x.Outgoings.IsEmpty());
		}

		private IEnumerable<CampaignSchemaElement> GetCurrentSchemaElements(
			IEnumerable<CampaignSchemaElement> currentTimeTransitions
		) {
			// Returns the due transitions, then their AddAudience incomings, then their AsyncTask
			// outgoings. Other neighbours are not taken here.
			return currentTimeTransitions.Concat(currentTimeTransitions.SelectMany(x
				=> x.Incomings.Where(y => y.ElementType == CampaignSchemaElementType.AddAudience))).Concat(
				currentTimeTransitions.SelectMany(x => x.Outgoings.Where(y 
					=> y.ElementType == CampaignSchemaElementType.AsyncTask)));
		}

		private IEnumerable<CampaignSchemaElement> GetCurrentTransitions(DateTime currentFireTime) {
			var transitions = Schema.FlowElements.Where(x => x.ElementType == CampaignSchemaElementType.Transition);
			foreach(var transition in transitions) {
				// Uses exact equality, so a transition is due only when its computed fire time is
				// the very same DateTime as the requested one.
				if (transition.GetFireTime(Schema.DefaultCampaignFirePeriod, currentFireTime, true) == currentFireTime) {
					yield return transition;
				}
			}
		}

		
		private void AppendSequenceFlow(
			FlowSchema flowSchema,
			FlowElement sourceElement,
			FlowElement targetElement) {
			// The name is only a label built from both element names; the link itself is carried
			// by the two UIds below.
			var sequenceFlowName = $"From:{sourceElement.Name}_To:{targetElement.Name}";
			var sequenceFlow = flowSchema.CreateSequenceFlow(NewGuid(),
				sequenceFlowName);
			sequenceFlow.SourceFlowElementUId = sourceElement.UId;
			sequenceFlow.TargetFlowElementUId = targetElement.UId;
			flowSchema.Add(sequenceFlow);
		}
		
		/// <summary>
		/// Создает и добавляет в указанную схему процесса элемент шлюза
		/// </summary>
		/// <param name="flowSchema">Схема процесса</param>
		private FlowElement AppendGateway(FlowSchema flowSchema) {
			// Every gateway gets the "PG" element name, which the audience and post-transition
			// steps test to avoid stacking a second gateway.
			var gateway = flowSchema.CreateFlowElement(NewGuid(), "CampaignStagesGateway", "PG");
			flowSchema.Add(gateway);
			return gateway;
		}
		
		/// <summary>
		/// Создает и добавляет в указанную схему процесса элемент сигнала
		/// </summary>
		/// <param name="flowSchema">Схема процесса</param>
		/// <param name="flowElementFactory">Фабрика элементов процесса</param>
		private FlowElement AppendSignal(FlowSchema flowSchema,
			IFlowElementFactory flowElementFactory) {
			var signalFlowElement = flowElementFactory.CreateFlowElement(flowSchema);
			flowSchema.Add(signalFlowElement);
			return signalFlowElement;
		}
		
		private void LinkElements(FlowSchema flowSchema,
			IEnumerable<FlowElement> fromElements,
			FlowElement toElement) {
			foreach(var fromElement in fromElements) {
				AppendSequenceFlow(flowSchema, fromElement, toElement);
			}
		}
		
		private void LinkElements(FlowSchema flowSchema,
			FlowElement fromElement,
			IEnumerable<FlowElement> toElements) {
			foreach(var toElement in toElements) {
				AppendSequenceFlow(flowSchema, fromElement, toElement);
			}
		}
		
		/// <summary>
		/// Добавляет в схему процесса сигнал завершения и связывает с ним конечные элементы схемы
		/// </summary>
		/// <param name="flowSchema">Схема процесса</param>
		private void AppendTerminateSignal(FlowSchema flowSchema) {
			// Terminal elements are those no sequence flow starts from. The list is materialised
			// before the signal is added, so the signal is not counted as one.
			var terminateElements = flowSchema.FlowElements.Where(x =>
				flowSchema.SequenceFlows.All(y => y.SourceFlowElementUId != x.UId)).ToList();
			var terminateSignalElement = AppendSignal(flowSchema, Schema.TerminateEventSchema);
			// With three terminal elements this adds one gateway, three flows into it and one flow
			// to the signal. With one, it adds a single direct flow; with none, the signal stays
			// unlinked.
			if (terminateElements.Count() > 1) {
				var gateway = AppendGateway(flowSchema);
				LinkElements(flowSchema, terminateElements, gateway);
				AppendSequenceFlow(flowSchema, gateway, terminateSignalElement);
			} else {
				LinkElements(flowSchema, terminateElements, terminateSignalElement);
			}
		}
		
		/// <summary>
		/// Создает элементы схемы процесса для элементов <see cref="CurrentSchemaElements"/>
		/// указанного типа
		/// </summary>
		private IEnumerable<FlowElement> GetElementsByType(FlowSchema flowSchema, CampaignSchemaElementType elementType) {
			return CurrentSchemaElements
				.Where(x => x.ElementType == elementType)
				.Select(campaignElement => campaignElement.CreateFlowElement(flowSchema));
		}
		
		/// <summary>
		/// Создает и добавляет в схему процесса элементы добавления и игнорирования
		/// аудитории   
		/// </summary>
		private FlowElement AppendAudienceElements(FlowSchema flowSchema,
			FlowElement previousElement,
			CampaignSchemaElementType elementType) {
			// Returns the element the next step links from: previousElement when there is nothing
			// of this type, the single element, or the joining gateway.
			var resultElement = previousElement;
			var flowElements = GetElementsByType(flowSchema, elementType);
			if (!flowElements.Any()) {
				return resultElement;
			}
			// Not "flowElement": the method declares that name below (CS0136).
			foreach (var element in flowElements) {
				flowSchema.Add(element);
			}
			// Example with the start signal before two AddAudience elements A and B: gateway G1,
			// flows start→G1, G1→A, G1→B, A→G2, B→G2, and G2 is returned. If the previous element
			// is already a gateway, it serves as G1.
			if (flowElements.Count() > 1) {
				if (resultElement.BpmnElementName != "PG") {
					var firstGate = AppendGateway(flowSchema);
					AppendSequenceFlow(flowSchema, resultElement, firstGate);
					resultElement = firstGate;
				}
				var secondGateway = AppendGateway(flowSchema);
				LinkElements(flowSchema, resultElement, flowElements);
				LinkElements(flowSchema, flowElements, secondGateway);
				return secondGateway;
			}
			var flowElement = flowElements.First();
			AppendSequenceFlow(flowSchema, resultElement, flowElement);
			return flowElement;
		}
		
		/// <summary>
		/// Создает и добавление в схему данные, базирующиеся на переходах
		/// </summary>
		/// <param name="flowSchema">
		/// Схема, к которой добавялются элементы
		/// </param>
		/// <param name="previousElement">
		/// Предыдущий элемент (элемент для создания связи)
		/// </param>
		private void AppendPostTransitions(FlowSchema flowSchema,
			FlowElement previousElement) {
			var resultElement = previousElement;
			var typeList = new List<CampaignSchemaElementType> {
				CampaignSchemaElementType.AddAudience,
				CampaignSchemaElementType.MoveAudience,
				CampaignSchemaElementType.AsyncTask
			};
			var transitionType = CampaignSchemaElementType.Transition;
			// Collects the targets of the outgoing links of selected audience and AsyncTask
			// elements, plus transitions with no incoming links. Pruning has already limited those
			// targets to selected elements.
			var flowElements = CurrentSchemaElements.Where(x => typeList.Contains(x.ElementType))
				.SelectMany(x => x.Outgoings).Concat(
				CurrentSchemaElements.Where(x => !x.Incomings.Any() && x.ElementType == transitionType))
				.Select(x => x.CreateFlowElement(flowSchema));
			if (!flowElements.Any()) {
				return;
			}
			// Not "flowElement": the method declares that name below (CS0136).
			foreach (var element in flowElements) {
				flowSchema.Add(element);
			}
			// Fans out through a gateway as AppendAudienceElements does, but adds no joining
			// gateway and returns nothing.
			if (flowElements.Count() > 1) {
				if (resultElement.BpmnElementName != "PG") {
					var firstGate = AppendGateway(flowSchema);
					AppendSequenceFlow(flowSchema, resultElement, firstGate);
					resultElement = firstGate;
				}
				LinkElements(flowSchema, resultElement, flowElements);
				return;
			}
			var flowElement = flowElements.First();
			AppendSequenceFlow(flowSchema, resultElement, flowElement);
		}
		
		/// <summary>
		/// Places the remaining selected elements in passes. An element is added once all of its
		/// incomings are in the flow schema, then linked from them, through a gateway when it has
		/// more than one incoming.
		/// </summary>
		private void AppendAllElementsAfterTransitions(FlowSchema flowSchema) {
			var flowElements = flowSchema.FlowElements;
			var leftItems = GetLeftItems(flowElements);
			// The missing elements are re-queried after each pass, so an element added in one pass
			// can let its successors be placed in a later one.
			while(leftItems.Any()) {
				foreach (var leftItem in leftItems) {
					if (leftItem.Incomings.All(x => flowElements.Any(y => y.UId == x.UId))) {
						// These are used only for their UIds in the new sequence flows and are not
						// added, since the check above found those UIds already present.
						var createdIncomings = leftItem.Incomings.Select(x => x.CreateFlowElement(flowSchema));
						var flowElement = leftItem.CreateFlowElement(flowSchema);
						flowSchema.Add(flowElement);
						if (leftItem.Incomings.Count > 1) {
							var gateway = AppendGateway(flowSchema);
							LinkElements(flowSchema, createdIncomings, gateway);
							AppendSequenceFlow(flowSchema, gateway, flowElement);
						} else {
							LinkElements(flowSchema, createdIncomings, flowElement);
						}
					}
				}
				leftItems = GetLeftItems(flowElements);
			}
		}

		/// <summary>
		/// Returns the selected elements whose UId has no match among flowElements.
		/// </summary>
		private IEnumerable<CampaignSchemaElement> GetLeftItems(IEnumerable<FlowElement> flowElements) {
			return CurrentSchemaElements.Where(x => flowElements.All(y => y.UId != x.UId));
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Generates the flow schema for the current time.
		/// </summary>
		public override FlowSchema Generate() {
			return Generate(DateTime.UtcNow);
		}

		/// <summary>
		/// Генерирует схему потока кампании на заданную дату
		/// </summary>
		/// <param name="planeTime">Плановая дата кампании</param>
		public virtual FlowSchema Generate(DateTime planeTime) {
			// Must run first, because it selects the elements for planeTime and prunes their
			// links, which every following step reads.
			FillCurrentSchemaElements(planeTime);
			var flowSchema = new FlowSchema(Schema.Id, Schema.Name);
			// Builds the start signal from the schema's start event. Each step returns the element
			// the next one links from.
			var previousElement = AppendSignal(flowSchema, Schema.StartEventSchema);
			previousElement =
				AppendAudienceElements(flowSchema, previousElement, CampaignSchemaElementType.AddAudience);
			previousElement =
				AppendAudienceElements(flowSchema, previousElement, CampaignSchemaElementType.MoveAudience);
			AppendPostTransitions(flowSchema, previousElement);
			AppendAllElementsAfterTransitions(flowSchema);
			// Runs last, so the terminal elements it finds are those that all earlier steps left
			// without a successor.
			AppendTerminateSignal(flowSchema);
			// Puts the pruned links back so the campaign schema elements are whole again after
			// generation.
			RestoreDependencies();
			return flowSchema;
		}

		#endregion
	}
}
