/*
 * Generates C# source text for a process schema's class from the schema's parameters, execution
 * contexts and flow elements. WriteProcessProperties walks the flow elements, writes nested
 * classes through the GeneratorContext, and appends public properties to a shared collection.
 * PrepareStartMethodBody reads that same collection to emit field initializers, so the properties
 * must be gathered before it runs. The other builders fill caller-supplied string collections with
 * generated lines for shallow cloning, property data read and write, and meta path setup.
 * InsertProcessTokens and RemoveProcessTokens add and strip token nodes around joining parallel
 * gateways and subprocesses, and GetSchemaMetaPath maps a dotted path onto meta path templates.
 */
using System;
using System.Linq;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Norlelia.Core.CodeGeneration;
using CodeGenerator = Norlelia.Core.CodeGeneration.CodeGenerator;
using Norlelia.Common;
using Norlelia.Core.Configuration;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Process {
	#region Class: ProcessSchemaGenerator

	/// <summary>
	/// Helper class for process schema code generator.
	/// </summary>
	public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema> {

		#region Methods: Protected

		/// <summary>
		/// Returns the type name a flow node property should use. A node that is not an
		/// IParametrizedProcessSchemaElement gets no nested class and returns parentClassName
		/// unchanged. Any other node gets a nested class named node name plus "FlowElement" (node
		/// "Task1" gives "Task1FlowElement"), with one field and one property written per
		/// parameter. publicMethods is optional and is written only when it is non-empty.
		/// </summary>
		protected virtual string WriteFlowNodePropertyType(GeneratorContext context, ProcessSchemaFlowNode flowNode,
				Collection<string> flowNodePropertyTypeConstructorBody, string parentClassName = "ProcessFlowElement",
				Collection<CodeGenerator.MethodCollectionItem> publicMethods = null) {
			string typeName = flowNode.Name + "FlowElement";
			if (!(flowNode is IParametrizedProcessSchemaElement)) {
				return parentClassName;
			}
			var parametrizedSchemaElement = flowNode as IParametrizedProcessSchemaElement;
			WriteClassRegion(context, typeName, GeneratorTokenVisibility.Private);
			WriteClassName(context, typeName, parentClassName,
				isFinal: false,
				isStatic: false,
				accessVisibility: GeneratorTokenVisibility.Public,
				excludeDocumentationSection: GetExcludeDocumentationSection());
			// For an embedded generator the process argument type becomes generic over
			// GenericTypeParameter. For example, if the node schema name is N and the parameter is
			// T, the constructor signature becomes "UserConnection userConnection, N<T> process".
			string typeProcessSchemaName = GetFlowNodeProcessSchemaName(flowNode);
			var schemaGenerator = this as EmbeddedProcessSchemaGenerator;
			if (schemaGenerator != null) {
				typeProcessSchemaName = typeProcessSchemaName + "<" + schemaGenerator.GenericTypeParameter + ">";
			}
			WriteConstructor(context, typeName, GeneratorTokenVisibility.Public,
				string.Format("UserConnection userConnection, {0} process", typeProcessSchemaName),
				true, "userConnection", flowNodePropertyTypeConstructorBody);
			// Fields and properties are gathered per parameter first, then emitted as two blocks.
			// The field block is skipped when it is empty, but the property block is always
			// written.
			var fieldCollection = new Collection<CodeGenerator.FieldCollectionItem>();
			var propertyCollection = new Collection<CodeGenerator.PropertyCollectionItem>();
			foreach (ProcessSchemaParameter parameter in parametrizedSchemaElement.Parameters) {
				WriteProcessParameterFields(fieldCollection, parameter);
				WriteProcessParameterProperties(propertyCollection, parameter);
			}
			if (fieldCollection.Count > 0) {
				WriteFieldCollection(context, GeneratorTokenVisibility.Internal, fieldCollection);
			}
			WritePropertyCollection(context, GeneratorTokenVisibility.Public, propertyCollection);
			if (publicMethods != null && publicMethods.Count > 0) {
				WriteMethodCollection(context, GeneratorTokenVisibility.Public, publicMethods);
			}
			// Closes two opened tokens after the region and class header written above, so the
			// caller continues writing outside this nested class. The other type writers in this
			// file use the same count.
			context.CloseOpenedTokens(2);
			return typeName;
		}

		/// <summary>
		/// Always emits a nested class derived from ProcessParallelGateway, whatever the gateway's
		/// parameters. The class gets only the constructor, and its process argument is typed the
		/// same way as in WriteFlowNodePropertyType.
		/// </summary>
		protected virtual string WriteParallelGatewayPropertyType(GeneratorContext context, ProcessSchemaFlowNode flowNode,
				Collection<string> flowNodePropertyTypeConstructorBody) {
			string typeName = flowNode.Name + "FlowElement";
			WriteClassRegion(context, typeName, GeneratorTokenVisibility.Private);
			WriteClassName(context, typeName, "ProcessParallelGateway",
				isFinal: false,
				isStatic: false,
				accessVisibility: GeneratorTokenVisibility.Public,
				excludeDocumentationSection: GetExcludeDocumentationSection());
			string typeProcessSchemaName = GetFlowNodeProcessSchemaName(flowNode);
			var schemaGenerator = this as EmbeddedProcessSchemaGenerator;
			if (schemaGenerator != null) {
				typeProcessSchemaName = typeProcessSchemaName + "<" + schemaGenerator.GenericTypeParameter + ">";
			}
			WriteConstructor(context, typeName, GeneratorTokenVisibility.Public,
				string.Format("UserConnection userConnection, {0} process", typeProcessSchemaName),
				true, "userConnection", flowNodePropertyTypeConstructorBody);
			context.CloseOpenedTokens(2);
			return typeName;
		}

		/// <summary>
		/// Emits a nested class for a conditional flow, named "Process" plus the flow name. For
		/// flow "Flow1" that gives "ProcessFlow1". The property collection is created locally with
		/// no items before it is written.
		/// </summary>
		protected virtual string WriteConditionalFlowPropertyType(GeneratorContext context,
				ProcessSchemaConditionalFlow conditionalFlow, string parentClassName = "ProcessConditionalFlow") {
			string typeName = "Process" + conditionalFlow.Name;
			WriteClassRegion(context, typeName, GeneratorTokenVisibility.Private);
			WriteClassName(context, typeName, parentClassName,
				isFinal: false,
				isStatic: false,
				accessVisibility: GeneratorTokenVisibility.Public,
				excludeDocumentationSection: GetExcludeDocumentationSection());
			var propertyCollection = new Collection<CodeGenerator.PropertyCollectionItem>();
			WritePropertyCollection(context, GeneratorTokenVisibility.Public, propertyCollection);
			context.CloseOpenedTokens(2);
			return typeName;
		}

		/// <summary>
		/// Inserts a tokens into the schema.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		protected virtual void InsertProcessTokens(ProcessSchema processSchema) {
			// New tokens are accumulated in processTokens by InsertTokenBeforeElement and added to
			// FlowElements in one batch after the loop. Inherited elements are skipped, so only
			// elements owned by this schema get tokens.
			var processTokens = new ProcessSchemaFlowElementCollection(processSchema.FlowElements.Container);
			var processConditionalFlows = new ProcessSchemaFlowElementCollection(processSchema.FlowElements.Container);
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited) {
					continue;
				}
				var parallelGateway = flowElement as ProcessSchemaParallelGateway;
				if (parallelGateway != null) {
					// Only joining gateways get a token, meaning those with more than one incoming
					// flow. A gateway with a single incoming flow is left untouched. Every own
					// subprocess gets a token regardless of its incoming count.
					if (parallelGateway.Incomings.Count > 1) {
						InsertTokenBeforeElement(processSchema, parallelGateway, processConditionalFlows, processTokens, true);
					}
				} else {
					var subProcess = flowElement as ProcessSchemaSubProcess;
					if (subProcess != null) {
						InsertTokenBeforeElement(processSchema, subProcess, processConditionalFlows, processTokens, false);
					}
				}
			}
			if (processTokens.Count > 0) {
				CollectionUtilities.AddRange(processSchema.FlowElements, processTokens);
			}
		}

		/// <summary>
		/// Undoes token insertion. Each token's first incoming flow is re-targeted to the target of
		/// its first outgoing flow, then that outgoing flow and the token are removed. For
		/// A→token→B, the incoming flow now points at B and the token and its outgoing flow
		/// disappear, leaving A→B. Every token must have at least one incoming and one outgoing
		/// flow, or indexing [0] throws.
		/// </summary>
		protected virtual void RemoveProcessTokens(ProcessSchema processSchema) {
			var removeTokens = new ProcessSchemaFlowElementCollection(processSchema.FlowElements.Container);
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				var processToken = flowElement as ProcessSchemaToken;
				if (processToken != null) {
					processToken.Incomings[0].TargetRefUId = processToken.Outgoings[0].TargetRefUId;
					removeTokens.Add(processToken.Outgoings[0]);
					removeTokens.Add(processToken);
				}
			}
			// Removal happens after the loop rather than while the flow elements are being
			// enumerated.
			CollectionUtilities.RemoveRange(processSchema.FlowElements, removeTokens);
		}

		protected virtual void WriteProcessProperties(GeneratorContext context, ProcessSchema processSchema,
				Collection<CodeGenerator.PropertyCollectionItem> publicProperties) {
			// A MaxLoopCount override is generated only when the schema value differs from the
			// engine's value. For example, with engine 100 and schema 50, the property body is
			// "return 50;". When the values are equal, no property is emitted.
			int maxLoopCount = UserConnection.IProcessEngine.MaxLoopCount;
			if (processSchema.MaxLoopCount != maxLoopCount) {
				publicProperties.Add(new CodeGenerator.PropertyCollectionItem("MaxLoopCount", "int", true, new Collection<string>() {
					string.Format("return {0};", processSchema.MaxLoopCount)
				}));
			}
			foreach (ProcessSchemaParameter parameter in processSchema.Parameters) {
				// An inherited parameter is written only when its source value was modified in
				// this schema or its ModifiedInSchemaUId is empty. A parameter modified in some
				// other schema is skipped.
				if (parameter.IsInherited) {
					if (!parameter.SourceValue.ModifiedInSchemaUId.Equals(parameter.ProcessSchema.UId)) {
						if (!parameter.SourceValue.ModifiedInSchemaUId.Equals(Guid.Empty)) {
							continue;
						}
					}
				}
				WriteProcessParameterProperties(publicProperties, parameter);
			}
			foreach (ProcessSchemaParameter executionContext in processSchema.ExecutionContexts) {
				Guid parentModifiedSchemaUId = executionContext.SourceValue.ModifiedInSchemaUId;
				// Applies the same rule to execution contexts as to parameters above, in a single
				// condition. An inherited item modified in another, non-empty schema is skipped.
				if(executionContext.IsInherited && parentModifiedSchemaUId != executionContext.ProcessSchema.UId
					&& parentModifiedSchemaUId.IsNotEmpty()) {
					continue;
				}
				WriteProcessExecutionContextItemProperty(publicProperties, executionContext);
			}
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited) {
					continue;
				}
				var conditionalFlow = flowElement as ProcessSchemaConditionalFlow;
				if (conditionalFlow != null) {
					WriteProcessConditionalFlowProperties(context, publicProperties, conditionalFlow);
				}
				var flowNode = flowElement as ProcessSchemaFlowNode;
				if (flowNode != null) {
					// Dispatch compares the exact runtime type, so a subclass of a listed type
					// matches none of these branches and gets no property. The one exception is
					// ProcessSchemaScriptTask, which is tested with "is" and so also matches its
					// subclasses.
					Type classType = flowNode.GetType();
					if (classType == typeof(ProcessSchemaUserTask)) {
						var userTask = flowNode as ProcessSchemaUserTask;
						WriteProcessUserTaskProperties(context, publicProperties, userTask);
					} else if (classType == typeof(ProcessSchemaSubProcess) || classType == typeof(ProcessSchemaEventSubProcess)) {
						var subProcess = (ProcessSchemaSubProcess) flowNode;
						// A subprocess or event subprocess without a Schema falls back to a plain
						// flow node property. A subprocess with a Schema gets subprocess-specific
						// properties.
						if (subProcess.Schema == null) {
							WriteProcessFlowNodeProperties(context, publicProperties, flowNode);
						} else {
							WriteProcessSubProcessProperties(context, publicProperties, subProcess);
						}
					} else if (flowNode is ProcessSchemaScriptTask || classType == typeof(ProcessSchemaDataObject)) {
						WriteProcessScriptTaskProperties(context, publicProperties, flowNode);
					} else if (classType == typeof(ProcessSchemaServiceTask)) {
						WriteProcessFlowNodeProperties(context, publicProperties, flowNode, "ProcessServiceTask");
					} else if (classType == typeof(ProcessSchemaStartMessageEvent)) {
						var messageEvent = (ProcessSchemaStartMessageEvent) flowNode;
						WriteProcessEventProperties(context, publicProperties, messageEvent, "ProcessFlowElement");
					} else if (classType == typeof(ProcessSchemaIntermediateThrowMessageEvent)) {
						var messageEvent = (ProcessSchemaIntermediateThrowMessageEvent) flowNode;
						WriteProcessThrowEventProperties(context, publicProperties, messageEvent, messageEvent.Message,
							"ProcessThrowMessageEvent");
					} else if (classType == typeof(ProcessSchemaIntermediateThrowSignalEvent)) {
						var messageEvent = (ProcessSchemaIntermediateThrowSignalEvent) flowNode;
						WriteProcessThrowEventProperties(context, publicProperties, messageEvent, messageEvent.Message, "ProcessThrowSignalEvent");
					} else if (classType == typeof(ProcessSchemaIntermediateCatchMessageEvent)) {
						var messageEvent = (ProcessSchemaIntermediateCatchMessageEvent) flowNode;
						WriteProcessIntermediateCatchMessageEventProperties(context, publicProperties, messageEvent);
					} else if (classType == typeof(ProcessSchemaIntermediateCatchSignalEvent)) {
						var signalEvent = (ProcessSchemaIntermediateCatchSignalEvent) flowNode;
						WriteProcessIntermediateCatchSignalEventProperties(context, publicProperties, signalEvent);
					} else if (classType == typeof(ProcessSchemaIntermediateCatchTimerEvent)) {
						var timerEvent = (ProcessSchemaIntermediateCatchTimerEvent) flowNode;
						WriteProcessIntermediateCatchTimerProperties(context, publicProperties, timerEvent);
					} else if (classType == typeof(ProcessSchemaStartEvent)) {
						var startEvent = (ProcessSchemaEvent) flowNode;
						WriteProcessEventProperties(context, publicProperties, startEvent, "ProcessFlowElement");
					} else if (classType == typeof(ProcessSchemaStartSignalEvent)) {
						var startSignalEvent = (ProcessSchemaStartSignalEvent) flowNode;
						WriteProcessStartSignalEventProperties(publicProperties, startSignalEvent, "ProcessStartSignalEvent");
					} else if (classType == typeof(ProcessSchemaEndEvent)) {
						var endEvent = (ProcessSchemaEndEvent) flowNode;
						WriteProcessEventProperties(context, publicProperties, endEvent, "ProcessEndEvent");
					} else if (classType == typeof(ProcessSchemaTerminateEvent)) {
						var terminateEvent = (ProcessSchemaTerminateEvent) flowNode;
						WriteProcessEventProperties(context, publicProperties, terminateEvent, "ProcessTerminateEvent");
					} else if (classType == typeof(ProcessSchemaParallelGateway)) {
						var parallelGateway = (ProcessSchemaParallelGateway) flowNode;
						WriteProcessParallelGateway(context, publicProperties, parallelGateway);
					} else if (classType == typeof(ProcessSchemaEventBasedGateway)) {
						var eventBasedGateway = (ProcessSchemaEventBasedGateway) flowNode;
						WriteProcessExclusiveEventBasedGateway(publicProperties, eventBasedGateway);
					} else if (classType == typeof(ProcessSchemaExclusiveGateway) || classType == typeof(ProcessSchemaInclusiveGateway)) {
						var decisionalGateway = (ProcessSchemaDecisionalGateway) flowNode;
						// Decisional gateways receive the context's current indentation instead of
						// the context itself.
						WriteProcessDecisionalGateway(publicProperties, decisionalGateway, context.LevelTabs);
					} else if (classType == typeof(ProcessSchemaToken)) {
						var processToken = (ProcessSchemaToken) flowNode;
						WriteProcessToken(publicProperties, processToken);
					}
				}
			}
		}

		protected virtual void WriteProcessScriptTaskProperties(GeneratorContext context,
				Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaFlowNode flowNode,
				string flowNodeTypeName = "ProcessScriptTask") {
			// The backing field name is an underscore plus the lower-camel-case node name. For
			// example, "ScriptTask1" becomes "_scriptTask1". The property type is replaced by
			// whatever WriteFlowElementPropertyType returns.
			string originFlowNodeName = flowNode.Name;
			string flowNodeName = "_" + StringUtilities.ToLowerCamelCase(originFlowNodeName, null);
			flowNodeTypeName = WriteFlowElementPropertyType(context, flowNode, flowNodeTypeName);
			publicProperties.Add(new CodeGenerator.PropertyCollectionItem(originFlowNodeName, flowNodeTypeName,
				GenerateFlowElementObjectInitializer(flowNode, flowNodeName, flowNodeTypeName,
					new Collection<string> {
						string.Format("\tScript = {0}Execute", flowNode.Name)
					}, null, null, null), new CodeGenerator.FieldToken(flowNodeName, flowNodeTypeName)));
		}

		/// <summary>
		/// Same as the script task variant but with no extra initializer lines. It is used for
		/// subprocesses without a schema and, with "ProcessServiceTask" as base, for service tasks.
		/// </summary>
		protected virtual void WriteProcessFlowNodeProperties(GeneratorContext context,
				Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaFlowNode flowNode,
				string flowNodeTypeName = "ProcessFlowElement") {
			string originFlowNodeName = flowNode.Name;
			string flowNodeName = "_" + StringUtilities.ToLowerCamelCase(originFlowNodeName, null);
			flowNodeTypeName = WriteFlowElementPropertyType(context, flowNode, flowNodeTypeName);
			publicProperties.Add(new CodeGenerator.PropertyCollectionItem(originFlowNodeName, flowNodeTypeName,
				GenerateFlowElementObjectInitializer(flowNode, flowNodeName, flowNodeTypeName, null, null, null, null),
				new CodeGenerator.FieldToken(flowNodeName, flowNodeTypeName)));
		}

		protected virtual void WriteCloneShallowMethodBody(ProcessSchema schema,
				Collection<string> cloneShallowMethodBody) {
			// The generated clone casts the base shallow copy to the schema's class and carries
			// over ExecutedEventHandler. Parameters whose data value type is "Object" are then
			// copied by reference, unless they are both inherited and value-serializable.
			cloneShallowMethodBody.Add(string.Format("var cloneItem = ({0})base.CloneShallow();", schema.Name));
			cloneShallowMethodBody.Add("cloneItem.ExecutedEventHandler = ExecutedEventHandler;");
			foreach (ProcessSchemaParameter parameter in schema.Parameters) {
				if (!parameter.IsInherited || !parameter.IsValueSerializable) {
					if (Equals(parameter.DataValueTypeUId, parameter.DataValueTypeManager.GetItemByName("Object").UId)) {
						cloneShallowMethodBody.Add(string.Format("cloneItem.{0} = {0};", parameter.Name));
					}
				}
			}
			cloneShallowMethodBody.Add("return cloneItem;");
		}

		protected virtual void WriteReadAndWritePropertiesDataMethodsBody(ProcessSchema schema,
				Collection<string> applyMetaDataMethodBody, Collection<string> writePropertiesDataMethodBody) {
			// For a non-embedded generator the write body returns early when the process is
			// inactive, and wraps the data in an object named after the process.
			bool includeMetaData = !IsEmbeddedProcessSchemaGenerator;
			if (includeMetaData) {
				writePropertiesDataMethodBody.Add("if (Status == Core.Process.ProcessStatus.Inactive) {");
				writePropertiesDataMethodBody.Add("\treturn;");
				writePropertiesDataMethodBody.Add("}");
				writePropertiesDataMethodBody.Add("writer.WriteStartObject(Name);");
			}
			writePropertiesDataMethodBody.Add("base.WritePropertiesData(writer, writeFlowElements);");
			foreach (ProcessSchemaBaseElement element in schema.GetBaseElements()) {
				if (element.IsInherited || element is ExecutionContextItem) {
					continue;
				}
				var parametrizedSchemaElement = element as IParametrizedProcessSchemaElement;
				// Signal events are excluded here even though they are parametrized, so their
				// parameters get no write or read code.
				if (parametrizedSchemaElement != null && !(parametrizedSchemaElement is IProcessSchemaSignalEvent)) {
					foreach (ProcessSchemaParameter parameter in parametrizedSchemaElement.Parameters) {
						if (parameter.IsInherited) {
							continue;
						}
						Collection<string> writeData;
						Collection<string> readData;
						WriteReadAndWritePropertiesDataParameter(parameter, out writeData, out readData, parametrizedSchemaElement.Name);
						// A case is emitted only when writeData is non-null. In that case readData
						// is expected to be non-null too, since it is enumerated without a check.
						if (writeData != null) {
							CollectionUtilities.AddRange(writePropertiesDataMethodBody, writeData);
							applyMetaDataMethodBody.Add(string.Format("\tcase \"{0}.{1}\":", parametrizedSchemaElement.Name, parameter.Name));
							foreach (string readDatum in readData) {
								applyMetaDataMethodBody.Add("\t\t" + readDatum);
							}
							applyMetaDataMethodBody.Add("\tbreak;");
						}
					}
				}
				var processSchemaParameter = element as ProcessSchemaParameter;
				if (processSchemaParameter != null) {
					Collection<string> writeData;
					Collection<string> readData;
					WriteReadAndWritePropertiesDataParameter(processSchemaParameter, out writeData, out readData, "");
					if (writeData != null) {
						CollectionUtilities.AddRange(writePropertiesDataMethodBody, writeData);
						applyMetaDataMethodBody.Add(string.Format("\tcase \"{0}\":", element.Name));
						foreach (string readDatum in readData) {
							applyMetaDataMethodBody.Add("\t\t" + readDatum);
						}
						applyMetaDataMethodBody.Add("\tbreak;");
					}
				}
			}
			if (includeMetaData) {
				writePropertiesDataMethodBody.Add("writer.WriteFinishObject();");
			}
			// The base call and switch header are inserted at the front only after at least one
			// case exists. When there are no cases, the apply body stays completely empty.
			if (applyMetaDataMethodBody.Count > 0) {
				applyMetaDataMethodBody.Insert(0, "base.ApplyPropertiesDataValues(reader);");
				applyMetaDataMethodBody.Insert(1, "switch (reader.CurrentName) {");
				applyMetaDataMethodBody.Add("}");
			}
		}

		protected virtual void PrepareStartMethodBody(SchemaCodeGeneratorResource<ProcessSchema> resource, Collection<string> constructorMethodBody,
				Collection<string> prepareStartMethodBody, Collection<CodeGenerator.PropertyCollectionItem> publicProperties) {
			ProcessSchema schema = resource.Item;
			// For a non-embedded generator, the generated PrepareStart returns at once when the
			// process is started by a signal. Otherwise it starts every own top-level flow node
			// that has no incoming sequence flow. Event subprocesses and start signal and start
			// message events are excluded.
			if (!IsEmbeddedProcessSchemaGenerator) {
				prepareStartMethodBody.Add("if (IsProcessExecutedBySignal) {\n\t\t\t\treturn;\n\t\t\t}");
				foreach (ProcessSchemaFlowElement flowElement in schema.GetFlowElements()) {
					if (flowElement.IsInherited || !(flowElement is ProcessSchemaFlowNode)) {
						continue;
					}
					if (flowElement is ProcessSchemaEventSubProcess || flowElement is ProcessSchemaStartSignalEvent
							|| flowElement is ProcessSchemaStartMessageEvent) {
						continue;
					}
					// Only emptiness matters here: a single MoveNext tells whether the node has
					// any incoming sequence flow. The container check limits this to nodes placed
					// directly in the process schema.
					IEnumerator<ProcessSchemaSequenceFlow> flowNodes = schema.GetSourceFlowNodes(flowElement.UId).GetEnumerator();
					if (!flowNodes.MoveNext() && flowElement.Container is ProcessSchema) {
						// Start-less catch message and catch signal events are registered as
						// activated event elements, so they wait for their event. Any other
						// start-less node is queued as a task to run.
						if (flowElement is ProcessSchemaIntermediateCatchMessageEvent || flowElement is ProcessSchemaIntermediateCatchSignalEvent) {
							prepareStartMethodBody.Add("ActivatedEventElements.Add(\"" + flowElement.Name + "\");");
						} else {
							prepareStartMethodBody.Add(string.Format("context.QueueTasks.Enqueue(\"{0}\");", flowElement.Name));
						}
					}
				}
			}
			// The generated constructor gives each instance a fresh UId. SchemaUId is set unless
			// the owner schema extends its parent. An embedded generator takes the schema manager
			// name from the owner schema.
			constructorMethodBody.Add("UId = Guid.NewGuid();");
			constructorMethodBody.Add(string.Format("Name = \"{0}\";", resource.Name));
			if (schema.OwnerSchema == null || !schema.OwnerSchema.ExtendParent) {
				constructorMethodBody.Add(string.Format("SchemaUId = {0};", GeneratorUtilities.GenerateValue(GetOwnerSchemaUId(schema))));
			}
			constructorMethodBody.Add(string.Format("SchemaManagerName = \"{0}\";", (IsEmbeddedProcessSchemaGenerator ? schema.OwnerSchema.SchemaManager.Name : schema.SchemaManager.Name)));
			constructorMethodBody.Add(string.Format("{0} = {1};", "SerializeToDB", (schema.SerializeToDB ? "true" : "false")));
			constructorMethodBody.Add(string.Format("{0} = {1};", "IsLogging", (schema.IsLogging ? "true" : "false")));
			// Field initializers collected in publicProperties are assigned before
			// InitializeFlowElements is called last, so the publicProperties collection must
			// already be filled when this method runs.
			foreach (CodeGenerator.PropertyCollectionItem propertyItem in publicProperties) {
				if (!string.IsNullOrEmpty(propertyItem.FieldInitializerBody)) {
					constructorMethodBody.Add(string.Format("{0} = {1};", propertyItem.FieldToken.Name, propertyItem.FieldInitializerBody));
				}
			}
			constructorMethodBody.Add("InitializeFlowElements();");
		}

		/// <summary>
		/// Returns null when the schema has no parent, or when the parent element with that UId is
		/// not a ProcessSchemaParameter.
		/// </summary>
		protected ProcessSchemaParameter FindInheritanceSchemaParameter(ProcessSchema processSchema, Guid uId) {
			if (processSchema.ParentSchema != null) {
				return processSchema.ParentSchema.FindBaseElementByUId(uId) as ProcessSchemaParameter;
			}
			return null;
		}

		protected virtual void AddInitializeMetaPathParameterValuesMethod(ProcessSchema schema,
				Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			// Collects meta path initialization lines from process parameters, execution contexts,
			// and the parameters of every parametrized base element. Inherited elements are not
			// filtered out here.
			var methodBody = new Collection<string>();
			WriteInitializeMetaPathParameterValuesMethodBody(schema.Parameters, methodBody);
			WriteInitializeMetaPathParameterValuesMethodBody(schema.ExecutionContexts, methodBody);
			foreach (ProcessSchemaBaseElement element in schema.GetBaseElements()) {
				var parametrizedSchemaElement = element as IParametrizedProcessSchemaElement;
				if (parametrizedSchemaElement != null) {
					WriteInitializeMetaPathParameterValuesMethodBody(parametrizedSchemaElement.Parameters, methodBody);
				}
			}
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("InitializeMetaPathParameterValues", true, string.Empty,
				true, string.Empty, methodBody));
		}

		/// <summary>
		/// Resolves the design-mode descriptor for the type in the current workspace, across all
		/// item kinds and usage types.
		/// </summary>
		protected DesignModeClassDescriptor GetDesignModeClassDescriptor(Type classType) {
			var resolver = new DesignModeClassResolver();
			return resolver.ResolveClass(classType, UserConnection.Workspace, DesignModeItemKind.All, DesignModeUsageType.All,
				null, null);
		}

		/// <summary>
		/// Returns the meta path.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <param name="path">Path.</param>
		/// <returns>The meta path.</returns>
		public string GetSchemaMetaPath(ProcessSchema processSchema, string path) {
			string elementMetaPath, schemaMetaPart, lastPart;
			string[] lastPartItems;
			string[] parts = path.Split('.');
			Dictionary<string, string> metaPathTemplates = ProcessSchemaParameter.MetaPathTemplates;
			var parseList = new List<string>();
			// A leading segment is dropped when it equals the owner schema's UId. For example,
			// "<ownerUId>.X" is parsed as just "X".
			int i = ((parts[0].IsValidGuid()) && (processSchema.OwnerSchema != null)
				&& (new Guid(parts[0]).Equals(processSchema.OwnerSchema.UId))
				? 1
				: 0);
			for (; i < parts.Length; i++) {
				parseList.Add(parts[i]);
			}
			switch (parseList.Count) {
				case 0:
					return string.Empty;
				// With one segment, there are three cases. A "value;extra" pair yields owner true,
				// schema true, then the value. A GUID yields a parameter meta path. "Instance"
				// yields owner true and schema false. Anything else yields an empty string.
				case 1:
					lastPartItems = parseList[0].Split(';');
					if (lastPartItems.Length == 2) {
						return new[] {string.Format(metaPathTemplates["OwnerSchema"], "true"), 
							string.Format(metaPathTemplates["Schema"], "true"), 
							lastPartItems[0]}
							.ConcatIfNotEmpty(".");
					}
					if (parseList[0].IsValidGuid()) {
						return new[] {string.Format(metaPathTemplates["OwnerSchema"], "false"),
							string.Format(metaPathTemplates["Schema"], "false"),
							GetParameterMetaPath(processSchema, parseList[0], string.Empty, metaPathTemplates)}
							.ConcatIfNotEmpty(".");
					}
					if (parseList[0].Equals("Instance")) {
						return new[] {string.Format(metaPathTemplates["OwnerSchema"], "true"),
							string.Format(metaPathTemplates["Schema"], "false")}
							.ConcatIfNotEmpty(".");
					}
					return string.Empty;
				case 3:
					// Three segments are read as element GUID, parameter GUID and entity column
					// GUID. If any one of them is not a GUID, the result is empty.
					if (parseList[0].IsValidGuid() && parseList[1].IsValidGuid() && parseList[2].IsValidGuid()) {
						return new[] {string.Format(metaPathTemplates["OwnerSchema"], "false"),
							string.Format(metaPathTemplates["Schema"], "false"),
							GetParameterMetaPath(processSchema, parseList[1], parseList[0], metaPathTemplates),
							string.Format(metaPathTemplates["EntityColumn"], parseList[2])}
							.ConcatIfNotEmpty(".");
					}
					return string.Empty;
				// Two segments, or four or more, land here. The first segment is passed to new
				// Guid, which throws FormatException when it is not a GUID. Owner is true only
				// when that GUID equals this schema's UId. The last segment picks the schema and
				// element parts, with the second-to-last segment as the element.
				default:
					bool isOwnerSchema = (new Guid(parseList[0])).Equals(processSchema.UId);
					string ownerSchemaPart = string.Format(metaPathTemplates["OwnerSchema"], (isOwnerSchema ? "true" : "false"));
					string elementPart = parseList[parseList.Count - 2];
					lastPart = parseList[parseList.Count - 1];
					if (lastPart.IsValidGuid()) {
						schemaMetaPart = string.Format(metaPathTemplates["Schema"], "false");
						// A GUID last segment is looked up first as a process-level parameter.
						// Only if that gives an empty path is it looked up under the element named
						// by the preceding segment.
						elementMetaPath = GetParameterMetaPath(processSchema, lastPart, string.Empty, metaPathTemplates);
						if (string.IsNullOrEmpty(elementMetaPath)) {
							elementMetaPath = GetParameterMetaPath(processSchema, lastPart, elementPart, metaPathTemplates);
						}
					} else {
						lastPartItems = lastPart.Split(';');
						if (lastPartItems.Length == 2) {
							schemaMetaPart = string.Format(metaPathTemplates["Schema"], "true");
							elementMetaPath = new[] {string.Format(metaPathTemplates["Element"], elementPart),
								lastPartItems[0]}
								.ConcatIfNotEmpty(".");
						} else {
							// The schema flag is true only for a trailing "Schema". For example,
							// "<schemaUId>.X.Task1.Schema" gives owner true, schema true and the
							// element part for "Task1". A trailing "Instance" gives the same
							// element part with schema false. Any other word is appended after the
							// element part.
							schemaMetaPart = string.Format(metaPathTemplates["Schema"], 
								(lastPart.Equals("Schema") ? "true" : "false"));
							if (lastPart.Equals("Instance")) {
								elementMetaPath = string.Format(metaPathTemplates["Element"], elementPart);
							} else if (lastPart.Equals("Schema")) {
								elementMetaPath = string.Format(metaPathTemplates["Element"], elementPart);
							} else {
								elementMetaPath = new[] {string.Format(metaPathTemplates["Element"], elementPart),
									lastPart}
									.ConcatIfNotEmpty(".");
							}
						}
					}
					return new[] {ownerSchemaPart, schemaMetaPart, elementMetaPath}.ConcatIfNotEmpty(".");
			}
		}
				
		#endregion

	}

	#endregion

}
