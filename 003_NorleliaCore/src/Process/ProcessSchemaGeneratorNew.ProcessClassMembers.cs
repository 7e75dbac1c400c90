/*
 * Builds, from a process schema, the generated members of the process class: property items,
 * constructor and prepare-start lines, CloneShallow and data-method bodies, and a separate
 * methods-wrapper class. WriteSchemaSourceInContext writes the base schema source only when the
 * flow engine cannot run the schema, then writes the wrapper and the process class body.
 * WriteProcessClassBody removes token elements from the schema graph in a finally block, so the
 * splice happens even if writing fails. WriteProcessProperties sends each flow element by exact
 * type to a per-kind writer that appends a PropertyCollectionItem, and PrepareStartMethodBody
 * reads the field initializers of items already in that list. GetSchemaMetaPath turns a
 * dot-separated path into a metapath built from ProcessSchemaParameter.MetaPathTemplates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Norlelia.Common;
using Norlelia.Core.CodeGeneration;

namespace Norlelia.Core.Process {

	/// <summary>
	/// Представляет генератор составного кода для схемы блока процесса.
	/// </summary>
	public partial class ProcessSchemaGeneratorNew : SchemaCodeGenerator<ProcessSchema> {

		#region Methods: Protected
		
		/// <summary>
		/// Fills publicProperties in a fixed sequence: the MaxLoopCount override, the notification
		/// caption, parameters, execution contexts, lanes, and finally flow elements.
		/// </summary>
		protected virtual void WriteProcessProperties(GeneratorContext context, ProcessSchema processSchema,
				Collection<PropertyCollectionItem> publicProperties) {
			// A property is emitted only when the schema's limit differs from the engine's limit.
			// For example, engine 100 and schema 100 gives nothing, while schema 50 gives a
			// MaxLoopCount property whose body is "return 50;".
			int maxLoopCount = UserConnection.IProcessEngine.MaxLoopCount;
			if (processSchema.MaxLoopCount != maxLoopCount) {
				publicProperties.Add(new PropertyCollectionItem("MaxLoopCount", "int", true,
					new Collection<string> { 
						string.Format("return {0};",
						processSchema.MaxLoopCount) }));
			}
			if (GlobalAppSettings.UseProcessRemindings) {
				// The caption parameter is pointed at this schema before it is written, and it is
				// written only when process remindings are enabled in global settings.
				ProcessSchemaParameter caption = processSchema.NotificationCaption;
				caption.ProcessSchema = processSchema;
				WriteProcessParameterProperties(publicProperties, caption, null);
			}
			foreach (ProcessSchemaParameter processParameter in processSchema.Parameters) {
				ProcessSchemaParameterValue sourceValue = processParameter.SourceValue;
				// An inherited parameter is skipped only when its value was last modified in some
				// other, non-empty schema. An inherited parameter with an empty
				// ModifiedInSchemaUId, or one modified in its own schema, is still written. The
				// comparison uses the parameter's own ProcessSchema, not the processSchema
				// argument.
				if (processParameter.IsInherited
					&& (sourceValue.ModifiedInSchemaUId != processParameter.ProcessSchema.UId)
					&& sourceValue.ModifiedInSchemaUId.IsNotEmpty()) {
					continue;
				} else {
					WriteProcessParameterProperties(publicProperties, processParameter, null);
				}
			}
			foreach (ProcessSchemaParameter executionContext in processSchema.ExecutionContexts) {
				// Execution contexts follow the same skip rule as parameters, read from
				// SourceValue.ModifiedInSchemaUId.
				Guid modifiedInSchemaUId = executionContext.SourceValue.ModifiedInSchemaUId;
				if (executionContext.IsInherited && modifiedInSchemaUId != executionContext.ProcessSchema.UId &&
					modifiedInSchemaUId.IsNotEmpty()) {
					continue;
				} else {
					WriteProcessExecutionContextItemProperty(publicProperties, executionContext);
				}
			}
				// Lanes have no inheritance filter, so every lane of every lane set is written.
				foreach (ProcessSchemaLaneSet laneSet in processSchema.LaneSets) {
					foreach (ProcessSchemaLane lane in laneSet.Lanes) {
						WriteProcessLane(context, publicProperties, lane);
					}
				}
				foreach (ProcessSchemaFlowElement processFlowElement in processSchema.GetFlowElements()) {
					// Inherited flow elements are never written here, whatever their kind.
					if (processFlowElement.IsInherited) {
						continue;
					}
					var processConditionalFlow = processFlowElement as ProcessSchemaConditionalFlow;
					if (processConditionalFlow != null) {
						WriteProcessConditionalFlowProperties(context, publicProperties, processConditionalFlow);
					}
					var processFlowNode = processFlowElement as ProcessSchemaFlowNode;
					if (processFlowNode != null) {
						// Apart from script tasks, dispatch compares exact runtime types. A
						// subclass of one of the listed node types therefore matches no branch and
						// gets no property.
						Type elementType = processFlowNode.GetType();
						if (elementType == typeof(ProcessSchemaUserTask)) {
							var processUserTask = processFlowNode as ProcessSchemaUserTask;
							WriteProcessUserTaskProperties(context, publicProperties, processUserTask);
						} else if (elementType == typeof(ProcessSchemaSubProcess) ||
								elementType == typeof(ProcessSchemaEventSubProcess)) {
							// Event sub-processes take the same cast, so this cast requires
							// ProcessSchemaEventSubProcess to be a ProcessSchemaSubProcess. A
							// sub-process without a Schema is written as a plain flow node.
							var subProcess = (ProcessSchemaSubProcess)processFlowNode;
							if (subProcess.Schema == null) {
								WriteProcessFlowNodeProperties(context, publicProperties, processFlowNode);
							} else {
								WriteProcessSubProcessProperties(context, publicProperties, subProcess);
							}
						} else if (processFlowNode is ProcessSchemaScriptTask || elementType == typeof(ProcessSchemaDataObject)) {
							WriteProcessScriptTaskProperties(context, publicProperties, processFlowNode);
						} else if (elementType == typeof(ProcessSchemaServiceTask)) {
							// Service tasks get no dedicated writer; they become plain flow-node
							// properties typed "ProcessServiceTask".
							WriteProcessFlowNodeProperties(context, publicProperties, processFlowNode, "ProcessServiceTask");
						} else if (elementType == typeof(ProcessSchemaStartMessageEvent)) {
							var processStartMessageEvent = (ProcessSchemaStartMessageEvent)processFlowNode;
							WriteProcessEventProperties(context, publicProperties, processStartMessageEvent, "ProcessFlowElement");
						} else if (elementType == typeof(ProcessSchemaIntermediateThrowMessageEvent)) {
							var processThrowMessageEvent = ((ProcessSchemaIntermediateThrowMessageEvent)processFlowNode);
							WriteProcessThrowEventProperties(context, publicProperties, processThrowMessageEvent,
								processThrowMessageEvent.Message, "ProcessThrowMessageEvent");
						} else if (elementType == typeof(ProcessSchemaIntermediateThrowSignalEvent)) {
							var processIntermediateThrowSignalEvent = ((ProcessSchemaIntermediateThrowSignalEvent)processFlowNode);
							WriteProcessThrowEventProperties(context, publicProperties, processIntermediateThrowSignalEvent, processIntermediateThrowSignalEvent.Message,
								"ProcessThrowSignalEvent");
						} else if (elementType == typeof(ProcessSchemaIntermediateCatchMessageEvent)) {
							var processCatchMessageEvent = (ProcessSchemaIntermediateCatchMessageEvent)processFlowNode;
							WriteProcessIntermediateCatchMessageEventProperties(context, publicProperties,
								processCatchMessageEvent);
						} else if (elementType == typeof(ProcessSchemaIntermediateCatchSignalEvent)) {
							var processCatchMessageEvent = (ProcessSchemaIntermediateCatchSignalEvent)processFlowNode;
							WriteProcessIntermediateCatchSignalEventProperties(context, publicProperties,
								processCatchMessageEvent);
						} else if (elementType == typeof(ProcessSchemaIntermediateCatchTimerEvent)) {
							var processCatchTimerEvent = (ProcessSchemaIntermediateCatchTimerEvent)processFlowNode;
							WriteProcessIntermediateCatchTimerProperties(context, publicProperties, processCatchTimerEvent);
						} else if (elementType == typeof(ProcessSchemaStartEvent)) {
							// A plain start event is cast to the base ProcessSchemaEvent. It
							// shares the "ProcessFlowElement" type name with the message and timer
							// start events.
							var processEvent = (ProcessSchemaEvent)processFlowNode;
							WriteProcessEventProperties(context, publicProperties, processEvent, "ProcessFlowElement");
						} else if (elementType == typeof(ProcessSchemaStartSignalEvent)) {
							var processSignalEvent = (ProcessSchemaStartSignalEvent)processFlowNode;
							WriteProcessStartSignalEventProperties(publicProperties, processSignalEvent, "ProcessStartSignalEvent");
						} else if (elementType == typeof(ProcessSchemaStartTimerEvent)) {
							var processStartTimerEvent = (ProcessSchemaStartTimerEvent)processFlowNode;
							WriteProcessEventProperties(context, publicProperties, processStartTimerEvent, "ProcessFlowElement");
						} else if (elementType == typeof(ProcessSchemaEndEvent)) {
							var processEndEvent = (ProcessSchemaEndEvent)processFlowNode;
							WriteProcessEventProperties(context, publicProperties, processEndEvent, "ProcessEndEvent");
						} else if (elementType == typeof(ProcessSchemaTerminateEvent)) {
							var terminateEvent = (ProcessSchemaTerminateEvent)processFlowNode;
							WriteProcessEventProperties(context, publicProperties, terminateEvent, "ProcessTerminateEvent");
						} else if (elementType == typeof(ProcessSchemaParallelGateway)) {
							var parallelGateway = (ProcessSchemaParallelGateway)processFlowNode;
							WriteProcessParallelGateway(context, publicProperties, parallelGateway);
						} else if (elementType == typeof(ProcessSchemaEventBasedGateway)) {
							var eventBasedGateway = ((ProcessSchemaEventBasedGateway)processFlowNode);
							WriteProcessExclusiveEventBasedGateway(publicProperties, eventBasedGateway);
						} else if (elementType == typeof(ProcessSchemaExclusiveGateway) ||
								elementType == typeof(ProcessSchemaInclusiveGateway)) {
							// Exclusive and inclusive gateways share the decisional-gateway
							// writer, which also receives the context's current indentation.
							var decisionalGateway = (ProcessSchemaDecisionalGateway)processFlowNode;
							WriteProcessDecisionalGateway(publicProperties, decisionalGateway, context.LevelTabs);
						} else if (elementType == typeof(ProcessSchemaToken)) {
							// Tokens are written here. RemoveProcessTokens later splices the same
							// tokens out of the schema graph.
							var processToken = (ProcessSchemaToken)processFlowNode;
							WriteProcessToken(publicProperties, processToken);
						}
					}
				}

		}

		/// <summary>
		/// The backing field name is an underscore followed by the node name in lower camel case.
		/// The type name passed in is replaced by the one WriteFlowElementPropertyType returns. The
		/// object initializer gets one extra line, "Script = ...", built from
		/// GetScriptPropertyInitialization.
		/// </summary>
		protected virtual void WriteProcessScriptTaskProperties(GeneratorContext context, Collection<PropertyCollectionItem> publicProperties,
				ProcessSchemaFlowNode flowNode, string flowNodeTypeName = "ProcessScriptTask") {
			string name = flowNode.Name;
			string fieldName = "_" + name.ToLowerCamelCase((CultureInfo)null);
			flowNodeTypeName = WriteFlowElementPropertyType(context, flowNode, flowNodeTypeName);
			string scriptPropertyInitialization = GetScriptPropertyInitialization(flowNode);
			string privateFieldInitialization = string.Format("Script = {0}", scriptPropertyInitialization);
			var fieldInitalization = new Collection<string> { privateFieldInitialization };
			Collection<string> body = GenerateFlowElementObjectInitializer(flowNode, fieldName, flowNodeTypeName,
				fieldInitalization, null, null, null);
			var fieldToken = new FieldToken(fieldName, flowNodeTypeName);
			var element = new PropertyCollectionItem(name, flowNodeTypeName, body, fieldToken);
			publicProperties.Add(element);
		}

		/// <summary>
		/// This is the same pattern as the script-task writer, without the Script initializer. The
		/// type name defaults to "ProcessFlowElement".
		/// </summary>
		protected virtual void WriteProcessFlowNodeProperties(GeneratorContext context,
				Collection<PropertyCollectionItem> publicProperties, ProcessSchemaFlowNode flowNode,
				string flowNodeTypeName = "ProcessFlowElement") {
			string name = flowNode.Name;
			string fieldName = "_" + name.ToLowerCamelCase((CultureInfo)null);
			string nameFull = WriteFlowElementPropertyType(context, flowNode, flowNodeTypeName);
			Collection<string> body = GenerateFlowElementObjectInitializer(flowNode, fieldName, nameFull, null, null, null, null);
			var fieldToken = new FieldToken(fieldName, nameFull);
			var element = new PropertyCollectionItem(name, nameFull, body, fieldToken);
			publicProperties.Add(element);
		}


		/// <summary>
		/// The clone is cast to the schema's class name, and the executed-event handler is copied
		/// over. Then each parameter whose data value type is "Object" gets a direct assignment,
		/// for example "cloneItem.Data = Data;". Inherited parameters that are value-serializable
		/// are excluded from this copy. The body always ends with "return cloneItem;".
		/// </summary>
		protected virtual void WriteCloneShallowMethodBody(ProcessSchema schema, Collection<string> cloneShallowMethodBody) {
			cloneShallowMethodBody.Add(string.Format("var cloneItem = ({0})base.CloneShallow();", schema.Name));
			cloneShallowMethodBody.Add("cloneItem.ExecutedEventHandler = ExecutedEventHandler;");
			foreach (ProcessSchemaParameter parameter in schema.Parameters) {
				if (!parameter.IsInherited || !parameter.IsValueSerializable) {
					Guid parameterTypeUId = parameter.DataValueTypeUId;
					if (object.Equals(parameterTypeUId, parameter.DataValueTypeManager.GetItemByName("Object").UId)) {
						cloneShallowMethodBody.Add(string.Format("cloneItem.{0} = {0};", parameter.Name));
					}
				}
			}
			cloneShallowMethodBody.Add("return cloneItem;");
		}

		protected virtual void PrepareStartMethodBody(SchemaCodeGeneratorResource<ProcessSchema> resource,
				Collection<string> constructorMethodBody, Collection<string> prepareStartMethodBody,
				Collection<PropertyCollectionItem> publicProperties) {
			ProcessSchema schema = resource.Item;
			// The generated prepare-start method returns at once when the process was started by a
			// signal, so none of the start entries below run in that case. The embedded tabs only
			// shape the layout of the emitted code.
			prepareStartMethodBody.Add(
				"if (IsProcessExecutedBySignal) {\n" +
				"\t\t\t\treturn;\n" +
				"\t\t\t}");
			foreach (ProcessSchemaFlowElement flowElement in schema.GetFlowElements()) {
				// MoveNext returns true when the element has at least one source node, so only
				// elements with no incoming source qualify. Elements whose container is not the
				// process schema itself are also excluded, as are those
				// ShouldSkipPrepareStartMethodBody rejects.
				if (ShouldSkipPrepareStartMethodBody(flowElement) || schema.GetSourceFlowNodes(flowElement.UId).GetEnumerator().MoveNext() ||
				    !(flowElement.Container is ProcessSchema)) {
					continue;
				}
				// A start element that is a catch message or signal event is registered in
				// ActivatedEventElements and not queued. Every other qualifying element is
				// enqueued by name with an empty sender.
				if (flowElement is ProcessSchemaIntermediateCatchMessageEvent || flowElement is ProcessSchemaIntermediateCatchSignalEvent) {
					prepareStartMethodBody.Add($"ActivatedEventElements.Add(\"{flowElement.Name}\");");
					continue;
				}
				prepareStartMethodBody.Add($"context.QueueTasksV2.Enqueue(new ProcessQueueElement(\"{flowElement.Name}\", string.Empty));");
			}
			// Each instance of the generated class gets a fresh UId, and its Name comes from the
			// resource, not the schema.
			constructorMethodBody.Add("UId = Guid.NewGuid();");
			constructorMethodBody.Add(string.Format("Name = \"{0}\";", resource.Name));
			// SchemaUId is assigned only when there is no owner schema, or the owner schema does
			// not extend its parent.
			if (schema.OwnerSchema == null || !schema.OwnerSchema.ExtendParent) {
				constructorMethodBody.Add(string.Format("SchemaUId = {0};",
					GeneratorUtilities.GenerateValue(GetOwnerSchemaUId(schema))));
			}
			// "Schema.Caption" is emitted as code text, so the caption is read at run time of the
			// generated class.
			constructorMethodBody.Add(string.Format("Caption = {0};", "Schema.Caption"));
			constructorMethodBody.Add(string.Format("SchemaManagerName = \"{0}\";", schema.SchemaManager.Name));
			constructorMethodBody.Add(string.Format("{0} = {1};", "SerializeToDB", schema.SerializeToDB ? "true" : "false"));
			constructorMethodBody.Add(string.Format("{0} = {1};", "SerializeToMemory", schema.SerializeToMemory ? "true" : "false"));
			constructorMethodBody.Add(string.Format("{0} = {1};", "IsLogging", schema.IsLogging ? "true" : "false"));
			// Only properties that carry a non-empty FieldInitializerBody produce a constructor
			// line of the form "field = initializer;". Properties without one are left out.
			foreach (PropertyCollectionItem publicProperty in publicProperties) {
				if (!string.IsNullOrEmpty(publicProperty.FieldInitializerBody))
					constructorMethodBody.Add(string.Format("{0} = {1};", publicProperty.FieldToken.Name, publicProperty.FieldInitializerBody));
			}
			InitializeProcessModelProperty(schema, constructorMethodBody);
			// InitializeFlowElements is emitted last, after all field assignments and the process
			// model initialization.
			constructorMethodBody.Add("InitializeFlowElements();");
		}
		/// <summary>
		/// Returns null when the schema has no parent schema, or when the element found in the
		/// parent is not a ProcessSchemaParameter.
		/// </summary>
		protected ProcessSchemaParameter FindInheritanceSchemaParameter(ProcessSchema processSchema, Guid uId) {
			if (processSchema.ParentSchema != null) {
				return processSchema.ParentSchema.FindBaseElementByUId(uId) as ProcessSchemaParameter;
			}
			return null;
		}

		protected virtual void AddInitializeMetaPathParameterValuesMethod(ProcessSchema schema,
				Collection<MethodCollectionItem> protectedMethods) {
			// One method body collects lines from schema parameters, then execution contexts, then
			// the parameters of every parametrized base element. Elements whose BpmnElementName is
			// "FT" are skipped. The method is added even when the body stays empty.
			var methodBody = new Collection<string>();
			WriteInitializeMetaPathParameterValuesMethodBody(schema.Parameters, methodBody);
			WriteInitializeMetaPathParameterValuesMethodBody(schema.ExecutionContexts, methodBody);
			foreach (ProcessSchemaBaseElement element in schema.GetBaseElements()) {
				var parametrizedElement = element as IParametrizedProcessSchemaElement;
				if (parametrizedElement == null || element.BpmnElementName == "FT") {
					continue;
				}
				WriteInitializeMetaPathParameterValuesMethodBody(parametrizedElement.Parameters, methodBody);
			}
			protectedMethods.Add(new MethodCollectionItem("InitializeMetaPathParameterValues", true,
				string.Empty, true, string.Empty, methodBody));
		}

		/// <summary>
		/// Возвращает класс, который содержит свойства для работы с блоком процесса в окружении дизайнера.
		/// </summary>
		/// <param name="classType">Тип класса для которого получить класс разработки схемы.
		/// </param>
		/// <returns>Возвращает класс, который содержит свойства для работы с блоком процесса в окружении дизайнера.</returns>
		protected DesignModeClassDescriptor GetDesignModeClassDescriptor(Type classType) {
			// A new resolver is created for each call. It is limited to the current workspace,
			// with all item kinds and usage types.
			DesignModeClassResolver classResolver = new DesignModeClassResolver();
			return classResolver.ResolveClass(classType, UserConnection.Workspace, DesignModeItemKind.All,
				DesignModeUsageType.All, null, null);
		}

		/// <summary>
		/// Записывает код исполняемого класса в контекст генератора.
		/// </summary>
		/// <param name="resource">Данные для генерации составного кода.</param>
		/// <param name="context">Контекст генератора составного кода.</param>
		/// <param name="sourceVisibility">Уровень доступа блока процесса.</param>
		protected void WriteProcessClassBody(SchemaCodeGeneratorResource<ProcessSchema> resource,
			GeneratorContext context, GeneratorTokenVisibility sourceVisibility) {
			// When WithoutProcessCode is set, nothing is written and the tokens stay in the
			// schema.
			if (WithoutProcessCode)
				return;
			// The finally block removes tokens even if WriteProcessCode throws, so the schema
			// graph does not keep them after a failed write.
			try {
				WriteProcessCode(context, resource, sourceVisibility);
			} finally {
				ProcessSchema processSchema = resource.Item;
				RemoveProcessTokens(processSchema);
			}
		}

		protected void GenerateReadAndWritePropertiesDataMethods(Collection<MethodCollectionItem> privateMethods,
				Collection<MethodCollectionItem> protectedMethods, Collection<MethodCollectionItem> publicMethods, ProcessSchema schema) {
			var readPropertiesDataBody = new Collection<string>();
			var writePropertiesDataBody = new Collection<string>();
			WriteReadAndWritePropertiesDataMethodBodies(readPropertiesDataBody, writePropertiesDataBody, schema);
			// WritePropertyValues is always added as a private method. ApplyPropertiesDataValues
			// is added only when the read body received at least one line.
			privateMethods.Add(new MethodCollectionItem("WritePropertyValues", false, string.Empty, "DataWriter writer, bool useAllValueSources",
				false, string.Empty, writePropertiesDataBody));
			if (readPropertiesDataBody.Count > 0) {
				protectedMethods.Add(new MethodCollectionItem("ApplyPropertiesDataValues", true, string.Empty, "DataReader reader",
					false, string.Empty, readPropertiesDataBody));
			}
			GenerateWritePropertyValuesMethodBody(protectedMethods);
			GenerateWritePropertiesDataMethodBody(publicMethods);
		}
		internal static string GenerateProcessMethodBody(UserConnection userConnection,
				SchemaMethod method, GeneratorTokenVisibility methodVisibility) {
			string methodCode;
			// A standalone generator writes a single method into memory. The empty string is
			// passed as the second constructor argument.
			var flowCodeGenerator = new ProcessSchemaGeneratorNew(userConnection, string.Empty);
			using (var stream = new MemoryStream()) {
				using (var writer = new StreamWriter(stream, Encoding.UTF8)) {
					var context = new GeneratorContext(writer);
					var methodBodyText = new Collection<string> { method.Body };
					flowCodeGenerator.WriteMethod(context, method.Name, methodVisibility, method.IsOverride,
						method.ResultValueTypeName, method.Arguments.ToString(), false, string.Empty, methodBodyText);
					// Open tokens are closed down to level 0 so the method text is complete. The
					// writer is flushed before the stream is read, so buffered text reaches the
					// stream.
					context.CloseOpenedTokens(0);
					context.Writer.Flush();
					stream.Flush();
					methodCode = stream.ToString(Encoding.UTF8);
				}
			}
			return methodCode;
		}

		/// <summary>
		/// Удаляет токены в схеме процесса (токены - способ обхода отсутствующей функциональности в BPMN-графе).
		/// </summary>
		/// <param name="processSchema">Схема блока процесса, в котором выполняется удаление токенов.</param>
		protected internal virtual void RemoveProcessTokens(ProcessSchema processSchema) {
			// Tokens are collected first and removed in one RemoveRange call after the loop. This
			// way FlowElements is not changed while GetFlowElements is being enumerated.
			var flowElementsToRemove = new ProcessSchemaFlowElementCollection(processSchema.FlowElements.Container);
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (!flowElement.IsToken) {
					continue;
				}
				var processToken = (ProcessSchemaToken)flowElement;
				// Each token is spliced out of the graph. For example, A→T→B becomes A→B: the A→T
				// flow is kept and retargeted to B, and the T→B flow and the token are removed.
				// Only the first incoming and outgoing flows are used, and First throws when a
				// token has none.
				ProcessSchemaSequenceFlow incoming = processToken.Incomings.First();
				ProcessSchemaSequenceFlow outgoing = processToken.Outgoings.First();
				incoming.TargetRefUId = outgoing.TargetRefUId;
				flowElementsToRemove.Add(outgoing);
				flowElementsToRemove.Add(processToken);
			}
			processSchema.FlowElements.RemoveRange(flowElementsToRemove);
		}

		protected internal void WriteProcessMethodsWrapper(GeneratorContext context, ProcessSchema processSchema) {
			var methods = new Collection<MethodCollectionItem>();
			AddScriptTaskPrivateMethods(methods, processSchema);
			Collection<string> consructorBody = new Collection<string>();
			// The constructor body is built from the list when it holds only the script-task
			// private methods. Items added below do not affect the constructor.
			AddProcessMethodsWrapperConstructorBody(consructorBody, methods);
			// A non-empty MethodsBody is added as one raw item in place of the generated wrapper
			// methods.
			if (processSchema.MethodsBody.IsNullOrEmpty()) {
				AddProcessMethodsWrapperMethods(methods, processSchema);
			} else {
				var methodItem = new MethodCollectionItem(new Collection<string> { processSchema.MethodsBody });
				methods.Add(methodItem);
			}
			// When there are no methods at all, no wrapper class is written.
			if (methods.Count == 0) {
				return;
			}
			string className = FlowSchemaGeneratorUtilities.GetClassNameProcessMethodsWrapper(processSchema);
			Collection<string> excludeDocumentationSection = GetExcludeDocumentationSection();
			WriteClassRegion(context, className, GeneratorTokenVisibility.Public);
			// The wrapper class derives from "ProcessModel", and its constructor passes its
			// Process argument on to the base.
			WriteClassName(context, className, "ProcessModel", false, false, string.Empty, string.Empty, GeneratorTokenVisibility.Public,
				excludeDocumentationSection);
			WriteConstructor(context, className, GeneratorTokenVisibility.Public, "Process process", true, "process",
				consructorBody);
			WriteMethodCollection(context, GeneratorTokenVisibility.Private, methods, true);
		}

		protected internal void WriteInclusiveGatewayDefSequenceFlowBehaviour(Collection<string> executedMethodBody,
				ProcessSchemaInclusiveGateway inclusiveGateway, Collection<ProcessSchemaSequenceFlow> defSequenceFlowes) {
			// The default-flow code is generated only when there is exactly one default flow; zero
			// or several produce nothing.
			if (defSequenceFlowes.Count != 1) {
				return;
			}
			ProcessSchemaFlowNode targetRefFlowNode = defSequenceFlowes[0].TargetRef;
			string targetRefName = targetRefFlowNode.Name;
			string defSequenceFlowExecutedMethodBody = string.Format(
				"\t\t\t\te.Context.QueueTasksV2.Enqueue(new ProcessQueueElement(\"{0}\", e.Context.SenderName));", targetRefName
			);
			// With several outgoing flows, the default target runs only when the gateway's
			// conditions-evaluated flag is false. For example, gateway G1 with three outgoings and
			// a default flow to Task2 emits "if (!flag) {", the Task2 line, and "}". The doubled
			// brace in the format string yields a single "{".
			if (inclusiveGateway.Outgoings.Count > 1) {
				string resultNameVariable = GetInclusiveGatewayConditionsEvulatedVariableName(inclusiveGateway.Name);
				executedMethodBody.Add(string.Format("\t\t\tif (!{0}) {{", resultNameVariable));
				// Inside the guarded branch, a catch message or signal event target is activated
				// instead of enqueued.
				string executedMethodBodyIfIsFlowElenetAssociation =
					targetRefFlowNode is ProcessSchemaIntermediateCatchMessageEvent || targetRefFlowNode is ProcessSchemaIntermediateCatchSignalEvent
						? $"\t\t\t\tActivatedEventElements.Add(\"{targetRefName}\");"
						: defSequenceFlowExecutedMethodBody;
				executedMethodBody.Add(executedMethodBodyIfIsFlowElenetAssociation);
				executedMethodBody.Add("\t\t\t} ");
				return;
			}
			// With a single outgoing flow, the default target is always enqueued, and the
			// catch-event special case does not apply.
			executedMethodBody.Add(defSequenceFlowExecutedMethodBody);
		}

		#endregion

		#region Methods: Public
		/// <summary>
		/// Записывает в поток схему (класс) блока процесса.
		/// </summary>
		/// <param name="resource">Данные для генерации составного кода.</param>
		/// <param name="context">Контекст генератора составного кода.</param>
		/// <param name="sourceVisibility">
		/// Уровень доступа схемы (класса), для которой генерируется составной код.
		/// </param>
		public override void WriteSchemaSourceInContext(SchemaCodeGeneratorResource<ProcessSchema> resource,
				GeneratorContext context, GeneratorTokenVisibility sourceVisibility) {
			ProcessSchema processSchema = resource.Item;
			// The base schema source is written only when the flow engine cannot be used for this
			// schema. The wrapper class and the process class body are requested in both cases.
			bool isProcessUsingWorkFlowEngine = ProcessSchemaManager.GetCanUseFlowEngine(UserConnection, processSchema);
			if (!isProcessUsingWorkFlowEngine) {
				base.WriteSchemaSourceInContext(resource, context, sourceVisibility);
			}
			WriteProcessMethodsWrapper(context, processSchema);
			WriteProcessClassBody(resource, context, sourceVisibility);
		}

		/// <summary>
		/// Возвращает метапуть для схемы. Правила компоновки метапути и мнемоники - cм. в комментариях.
		/// </summary>
		/// <returns>Возвращает метапуть для схемы.</returns>
		public string GetSchemaMetaPath(ProcessSchema processSchema, string path) {

			/*
			 * Формат метапути:
			 * 1. Признак, что метапуть относительно владельца
			 * 2. Признак, что метапуть относительно процесса
			 * 3. Имя элемента ИЛИ
			 * 4. Колонка объекта
			 * Пример: true.false.PriorDays
			 * Пример: false.false.ff7de318-8b54-4639-9530-55d4932e9be2.CompanyId
			 * 
			 * Правила:
			 * 1. Вариант Y.Y.Z.R
			 * Y.Y - относительные пути, Z - id параметра, R - мнемоника
			 * UId (id) - ид параметра
			 * false.false.ff7de318-8b54-4639-9530-55d4932e9be2.CompanyId
			 * 2. Вариант Y.Y.Z;Schema.R - текущая схема, где Z — id параметра, R — мнемоника
			 * 	  true.true.PriorDays.None
			 * 3. Вариант true.true.PriorDays - current schema and parameter
			 * 4. Вариант Y.Y.ff81f18e-9f74-45de-ac38-2619139ee9e7.false.true.Account.B3F383E6-40FE-488D-8E08-068A5E3C2275.Id
			 * 5. Для элементов Z.Z.UId.UId.colName
			 * Если Y=true
			 * true.false(true).DComment.Void.true.ResultValue.ImportResult.Void
			 * true.false.B3F383E6-40FE-488D-8E08-068A5E3C2275.B3F383E6-40FE-488D-8E08-068A5E3C2275.ResultValue
			 * true.true.B3F383E6-40FE-488D-8E08-068A5E3C2275.B3F383E6-40FE-488D-8E08-068A5E3C2275.ResultValue
			 * При наследовании
			 * true.false(true).DComment.Void.true.ResultValue.ImportResult.Void
			 * 
			 * Для переменных Z.Z.R.R
			 * true.true.PriorDays.None
			 * 
			 * false.false.ff81f18e-9f74-45de-ac38-2619139ee9e7.false.true.Account.B3F383E6-40FE-488D-8E08-068A5E3C2275.Id
			 * false.false.ff81f18e-9f74-45de-ac38-2619139ee9e7.f74713bb-bf18-487d-966e-551150865c57.Id
			 * 
			 * Пример: true.true.Account;CurrentUser.Id
			 */
			Dictionary<string, string> templates = ProcessSchemaParameter.MetaPathTemplates;
			// The path is split on '.'. When the first part is a GUID equal to the owner schema's
			// UId, that part is dropped. For example, "ownerUId.X" leaves ["X"], and "ownerUId"
			// alone leaves no parts.
			List<string> metaPathParts = new List<string>();
			int i = 0;
			if (path.Split('.')[0].IsValidGuid() && (processSchema.OwnerSchema != null)
				&& new Guid(path.Split('.')[0]).Equals(processSchema.OwnerSchema.UId)) {
				i = 1;
			}
			for (int j = i; j < path.Split('.').Length; j++) {
				metaPathParts.Add(path.Split('.')[j]);
			}
			// The count of remaining parts picks the form. Zero parts gives an empty string. A
			// count of 2 falls into the default branch, as does any count of 4 or more.
			switch (metaPathParts.Count) {
				case 0: {
						return string.Empty;
					}
				case 1: {
						// A single "Name;Type" part gives owner true, schema true, and Name. A
						// single GUID gives owner false, schema false, and that parameter's
						// metapath. "Instance" gives owner true and schema false. Anything else
						// gives an empty string.
						string[] schemaMnemonicAndParameterValueTypeName = metaPathParts[0].Split(';');
						if (schemaMnemonicAndParameterValueTypeName.Length == 2) {
							return new string[] {
								string.Format(templates["OwnerSchema"], "true"),
								string.Format(templates["Schema"], "true"),
								schemaMnemonicAndParameterValueTypeName[0]
							}.ConcatIfNotEmpty(".");
						} else {
							if (metaPathParts[0].IsValidGuid()) {
								return new string[] {
									string.Format(templates["OwnerSchema"], "false"),
									string.Format(templates["Schema"], "false"),
									GetParameterMetaPath(processSchema, metaPathParts[0],
										string.Empty, templates)
								}.ConcatIfNotEmpty(".");
							} else if (metaPathParts[0].Equals("Instance")) {
								return new string[] {
									string.Format(templates["OwnerSchema"], "true"),
									string.Format(templates["Schema"], "false")
								}.ConcatIfNotEmpty(".");
							} else {
								return string.Empty;
							}
						}
					}
				case 3: {
						// Three parts must all be GUIDs. They are read as element, parameter and
						// entity column, and the parameter metapath is looked up with the
						// element's UId. Otherwise the result is empty.
						if (metaPathParts[0].IsValidGuid() && metaPathParts[1].IsValidGuid() && metaPathParts[2].IsValidGuid()) {
							return new string[] {
								string.Format(templates["OwnerSchema"], "false"),
								string.Format(templates["Schema"], "false"),
								GetParameterMetaPath(processSchema, metaPathParts[1], metaPathParts[0], templates),
								string.Format(templates["EntityColumn"], metaPathParts[2])
							}.ConcatIfNotEmpty(".");
						} else {
							return string.Empty;
						}
					}
				default: {
						// The first part must parse as a GUID, or the Guid constructor throws. The
						// owner flag is true only when it equals this process schema's UId, not
						// the owner schema's UId.
						bool isPathToCurrentOwnerSchema = new Guid(metaPathParts[0]).Equals(processSchema.UId);
						string nameOwnerSchemaMetaPair = string.Format(templates["OwnerSchema"],
							isPathToCurrentOwnerSchema ? "true" : "false");
						// Only the last two parts are used, so middle parts of longer paths do not
						// affect the result.
						string elementName = metaPathParts[metaPathParts.Count - 2];
						string elementMetaPair = metaPathParts[metaPathParts.Count - 1];
						string schemaMetaPair, metaPath;
						if (elementMetaPair.IsValidGuid()) {
							schemaMetaPair = string.Format(templates["Schema"], "false");
							// A GUID pair is first looked up without an element name. Only when
							// that yields an empty metapath is it retried with the element name.
							metaPath = GetParameterMetaPath(processSchema, elementMetaPair, string.Empty, templates);
							if (string.IsNullOrEmpty(metaPath)) {
								metaPath = GetParameterMetaPath(processSchema, elementMetaPair, elementName, templates);
							}
						} else {
							string[] schemaMnemonicAndParameterValueTypeName = elementMetaPair.Split(';');
							if (schemaMnemonicAndParameterValueTypeName.Length == 2) {
								schemaMetaPair = string.Format(templates["Schema"], "true");
								metaPath = new string[] {
									string.Format(templates["Element"], elementName),
									schemaMnemonicAndParameterValueTypeName[0]
								}.ConcatIfNotEmpty(".");
							} else {
								// The schema flag is true only for the literal "Schema".
								// "Instance" and "Schema" yield just the element entry, while any
								// other pair is appended after the element entry.
								schemaMetaPair = string.Format(templates["Schema"],
									elementMetaPair.Equals("Schema") ? "true" : "false");
								if (elementMetaPair.Equals("Instance")) {
									metaPath = string.Format(templates["Element"], elementName);
								} else if (elementMetaPair.Equals("Schema")) {
									metaPath = string.Format(templates["Element"], elementName);
								} else {
									metaPath = new string[] {
										string.Format(templates["Element"], elementName),
										elementMetaPair
									}.ConcatIfNotEmpty(".");
								}
							}
						}
						return new string[] {
							nameOwnerSchemaMetaPair,
							schemaMetaPair,
							metaPath
						}.ConcatIfNotEmpty(".");
					}
			}
		}
		#endregion
	}

}
