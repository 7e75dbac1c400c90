/*
 * Emits the C# source text for a process schema's generated class. WriteSchemaClassBody drives it:
 * it writes the constructors, then the protected methods gathered from sequence flows, data
 * associations and flow nodes, then the public factory, clone and parent-id methods, and finally
 * the process code unless WithoutProcessCode is set. The per-node helpers do not write directly.
 * They append generated lines to string collections the caller passes in, such as the
 * process-queue switch body, the executed-handler switch body, the throw-event body and the
 * prepare-start body. Other helpers build lazy property initializers, constructor bodies,
 * parameter serialization statements and token nodes that rewire sequence flows.
 */
namespace Norlelia.Core.Process {
	#region Using: System
	using System;
	using System.CodeDom.Compiler;
	using System.Globalization;
	#endregion
	#region Using: System.Collections.Generic
	using System.Collections.Generic;
	#endregion
	#region Using: System.Collections.ObjectModel
	using System.Collections.ObjectModel;
	#endregion
	#region Using: System.Linq
	using System.Linq;
	#endregion
	#region Using: System.Reflection
	#endregion
	#region Using: System.Text.RegularExpressions
	#endregion
	#region Using: Newtonsoft
	using Newtonsoft.Json;
	#endregion
	#region Using: Norlelia
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Entities;
	using Norlelia.Common;
	#endregion

	public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema> {
		#region Methods: Private

		/// <summary>
		/// Adds one case label per node to both the executed and process-queue switch bodies, then
		/// dispatches on the node's kind. Most checks compare the exact runtime type, so subclasses
		/// do not match them; start events and script tasks use `is` instead. User tasks,
		/// subprocesses, parallel gateways and exclusive gateways write their own closing breaks
		/// and return early, so PrepareNextFlowNodeActivity is never called for them. Every other
		/// node falls through to the shared next-flow step at the end.
		/// </summary>
		private void WriteFlowElementsProcessCode(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
			Collection<string> processQueueBody, Collection<string> executedBody, Collection<string> throwEventBody,
			Collection<string> prepareStartBody) {
			string elementName = flowNode.Name;
			// The executed-handler case sits one tab deeper than the process-queue case, which
			// matches its deeper nesting in the generated code.
			executedBody.Add(string.Format("\t\tcase \"{0}\":", elementName));
			Type flowNodeType = flowNode.GetType();
			processQueueBody.Add(string.Format("\tcase \"{0}\":", elementName));
			// The generated case first removes the current element's entry from
			// context.QueueTasks, and only then runs the activity.
			processQueueBody.Add("\t\tcontext.QueueTasks.Dequeue();");
			if (flowNode is ProcessSchemaStartEvent) {
				// A start event whose container is an event-triggered subprocess uses the
				// schema-aware overloads. If the container is missing or is not a subprocess, the
				// cast yields null and the plain branch below is used.
				var containerFlowElement = schema.GetBaseElementByUId(flowNode.ContainerUId) as ProcessSchemaSubProcess;
				if (containerFlowElement != null && containerFlowElement.TriggeredByEvent) {
					// Both checks use `is`. Inside an event subprocess, a plain
					// ProcessSchemaStartEvent that is neither a message nor a signal event gets no
					// activity code here.
					if (flowNode is ProcessSchemaStartMessageEvent) {
						PrepareStartMessageEventActivity(schema, flowNode, processQueueBody, throwEventBody,
							prepareStartBody);
					}
					if (flowNode is ProcessSchemaStartSignalEvent) {
						PrepareStartSignalEventActivity(schema, flowNode, processQueueBody, throwEventBody,
							prepareStartBody);
					}
				} else {
					// These are exact-type checks. A message start event therefore does not also
					// take the plain start event path, even though it passes the `is
					// ProcessSchemaStartEvent` test above.
					if (flowNodeType == typeof(ProcessSchemaStartEvent)) {
						PrepareStartEventActivity(flowNode, processQueueBody);
					}
					if (flowNodeType == typeof(ProcessSchemaStartMessageEvent)) {
						PrepareStartMessageEventActivity(flowNode, processQueueBody);
					}
					if (flowNodeType == typeof(ProcessSchemaStartSignalEvent)) {
						PrepareStartSignalEventActivity(schema, flowNode, processQueueBody, throwEventBody,
							prepareStartBody);
					}
				}
			}
			// User tasks skip the generic next-flow step. PrepareUserTaskActivity writes its own
			// exclusive-gateway merging code into the executed body.
			if (flowNodeType == typeof(ProcessSchemaUserTask)) {
				PrepareUserTaskActivity(schema, (ProcessSchemaUserTask)flowNode, processQueueBody, executedBody);
				executedBody.Add("\t\t\tbreak;");
				processQueueBody.Add("\t\tbreak;");
				return;
			}
			// This uses `is` rather than an exact type match, so subclasses of the script task
			// also get script-task code. No return follows, so the node continues to the next-flow
			// step.
			if (flowNode is ProcessSchemaScriptTask) {
				PrepareScriptTaskActivity(schema, flowNode, processQueueBody, executedBody);
			}
			if (flowNodeType == typeof(ProcessSchemaServiceTask)) {
				PrepareServiceTaskActivity(flowNode, processQueueBody);
			}
			// Subprocesses write their own executed-body content and stop here, before the generic
			// next-flow enqueue.
			if (flowNodeType == typeof(ProcessSchemaSubProcess)) {
				PrepareSubProcessActivity(flowNode, processQueueBody, executedBody);
				executedBody.Add("\t\t\tbreak;");
				processQueueBody.Add("\t\tbreak;");
				return;
			}
			if (flowNodeType == typeof(ProcessSchemaIntermediateThrowMessageEvent)) {
				var flowNodeMessageEvent = (ProcessSchemaIntermediateThrowMessageEvent)flowNode;
				// When ThrowToBase is set, the message is raised on the base process before the
				// event executes. For example, the message Approve emits `base.ThrowEvent(context,
				// "Approve");`. The message text is inserted into the literal as it stands.
				if (flowNodeMessageEvent.ThrowToBase) {
					processQueueBody.Add("\t\tbase.ThrowEvent(context, \"" + flowNodeMessageEvent.Message + "\");");
				}
				processQueueBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			}
			if (flowNodeType == typeof(ProcessSchemaIntermediateCatchMessageEvent)) {
				PrepareIntermediateCatchMessageEventActivity(flowNode, processQueueBody, throwEventBody);
			}
			if (flowNodeType == typeof(ProcessSchemaIntermediateThrowSignalEvent)) {
				processQueueBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			}
			if (flowNodeType == typeof(ProcessSchemaIntermediateCatchSignalEvent)) {
				PrepareIntermediateCatchSignalEventActivity(flowNode, processQueueBody, throwEventBody);
			}
			// Parallel and exclusive gateways build all of their routing in their own preparation
			// methods, so both return before the generic next-flow step. Inclusive and event-based
			// gateways do not return and still reach it.
			if (flowNodeType == typeof(ProcessSchemaParallelGateway)) {
				PrepareParallelGatewayActivity(schema, flowNode, processQueueBody, executedBody);
				executedBody.Add("\t\t\tbreak;");
				processQueueBody.Add("\t\tbreak;");
				return;
			}
			if (flowNodeType == typeof(ProcessSchemaExclusiveGateway)) {
				PrepareExclusiveGatewayActivity(flowNode, processQueueBody, executedBody);
				executedBody.Add("\t\t\tbreak;");
				processQueueBody.Add("\t\tbreak;");
				return;
			}
			if (flowNodeType == typeof(ProcessSchemaInclusiveGateway)) {
				PrepareInclusiveGatewayActivity(schema, flowNode, processQueueBody, executedBody);
			}
			if (flowNodeType == typeof(ProcessSchemaEventBasedGateway)) {
				PrepareEventBasedGatewayActivity(schema, flowNode, processQueueBody, executedBody);
			}
			// End events and terminate events share one preparation method, which adds
			// CompleteProcess() to the executed body. Both still reach PrepareNextFlowNodeActivity
			// afterwards.
			if (flowNodeType == typeof(ProcessSchemaEndEvent)) {
				PrepareEndEventActivity(schema, flowNode, processQueueBody, executedBody);
			}
			if (flowNodeType == typeof(ProcessSchemaTerminateEvent)) {
				PrepareEndEventActivity(schema, flowNode, processQueueBody, executedBody);
			}
			// Any node that did not return early ends here, including start events and node types
			// that matched no branch. Those nodes get only the case label, the dequeue, the
			// next-flow code and the breaks.
			PrepareNextFlowNodeActivity(schema, flowNode, executedBody);
			executedBody.Add("\t\t\tbreak;");
			processQueueBody.Add("\t\tbreak;");
		}

		/// <summary>
		/// Only flow nodes declared in this schema are written. Inherited elements are skipped, and
		/// non-node elements such as sequence flows are ignored.
		/// </summary>
		private void WriteElementsProcessCode(ProcessSchema schema, Collection<string> processQueueBody,
			Collection<string> executedBody, Collection<string> throwEventBody, Collection<string> prepareStartBody) {
			foreach (ProcessSchemaFlowElement flowElement in schema.GetFlowElements()) {
				if (!flowElement.IsInherited) {
					var flowNode = flowElement as ProcessSchemaFlowNode;
					if (flowNode != null) {
						WriteFlowElementsProcessCode(schema, flowNode, processQueueBody, executedBody, throwEventBody,
							prepareStartBody);
					}
				}
			}
		}

		/// <summary>
		/// Produces the generated write and read statements for one parameter's value. Both outputs
		/// stay null when the parameter is not value-serializable, is inherited, has a source other
		/// than Value or ConstValue, or has a type that none of the three branches accepts. The
		/// branches are tried in order: types implementing IProcessDataSerializable, then the
		/// Object type, then any serializable type.
		/// </summary>
		private void WriteReadAndWritePropertiesDataParameter(ProcessSchemaParameter parameter,
			out Collection<string> writeParameters, out Collection<string> readParameters, string flowElementName = "") {
			writeParameters = null;
			readParameters = null;
			if (!parameter.IsValueSerializable) {
				return;
			}
			if (parameter.IsInherited) {
				return;
			}
			// The full type name is used only by the last branch, for the generic argument of
			// GetValue.
			string propertyType = parameter.DataValueType.ValueType.FullName;
			// The element name becomes a member-access prefix. For example, element Task1 and
			// parameter Amount give Task1.Amount, while an empty element name leaves just Amount.
			if (!string.IsNullOrEmpty(flowElementName)) {
				flowElementName += ".";
			}
			if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.Value ||
				parameter.SourceValue.Source == ProcessSchemaParameterValueSource.ConstValue) {
				string parameterName = flowElementName + parameter.Name;
				if (typeof(IProcessDataSerializable).IsAssignableFrom(parameter.DataValueType.ValueType)) {
					writeParameters = new Collection<string> {
						string.Format("{0}.WritePropertiesData(writer);", parameterName)
					};
					readParameters = new Collection<string> {
						string.Format("{0}.ReadPropertiesData(reader);", parameterName)
					};
					return;
				}
				// This compares the data value type's Name and not the CLR type. The generated
				// write checks serializability on the runtime value instead, and writes nothing
				// when the value is null.
				if (string.Equals(parameter.DataValueType.Name, "Object")) {
					writeParameters = new Collection<string> {
						string.Format("if ({0} != null) {{", parameterName),
						string.Format("\tif ({0}.GetType().IsSerializable ||", parameterName),
						string.Format("\t\t{0}.GetType().GetInterface(\"ISerializable\") != null) {{", parameterName),
						"\t\twriter.WriteSerializableObjectValue(\"" + parameterName + "\", " + parameterName +
						", null);",
						"\t}",
						"}"
					};
					readParameters = new Collection<string> {
						parameterName + " = reader.GetSerializableObjectValue();"
					};
					return;
				}
				// For example, for a System.Int32 parameter the read becomes
				// `reader.GetValue<System.Int32>()`. The write passes the default value from
				// GenerateDefValue as its third argument. The embedded newlines and tabs make the
				// write a three-line guarded block. That block skips writing only when the
				// parameter has a mapping and the process status is Inactive.
				if (parameter.DataValueType.ValueType.IsSerializable) {
					string defaultValue = GeneratorUtilities.GenerateDefValue(parameter.DataValueType.ValueType);
					writeParameters = new Collection<string> {
						string.Format(
							"if (!HasMapping(\"{0}\") || Status != Core.Process.ProcessStatus.Inactive) {{\n" +
							"\t\t\t\twriter.WriteValue(\"{0}\", {0}, {1});\n" +
							"\t\t\t}}",
							parameterName, defaultValue)
					};
					readParameters = new Collection<string> {
						parameterName + " = reader.GetValue<" + propertyType + ">();"
					};
				}
			}
		}

		/// <summary>
		/// Embedded schema generators key on the owner schema's UId, and all other generators use
		/// the schema's own UId.
		/// </summary>
		private Guid GetOwnerSchemaUId(ProcessSchema schema) {
			return IsEmbeddedProcessSchemaGenerator ? schema.OwnerSchema.UId : schema.UId;
		}

		/// <summary>
		/// Registers one delegate per parameter in MetaPathParameterValues. Each delegate is keyed
		/// by the parameter UId's string form and evaluates the expression
		/// GetPropertyPathByMetaPath builds from the parameter's meta path.
		/// </summary>
		private void WriteInitializeMetaPathParameterValuesMethodBody(IEnumerable<ProcessSchemaParameter> parameters,
			Collection<string> initializeMetaPathParameterValuesMethodBody) {
			foreach (ProcessSchemaParameter parameter in parameters) {
				string metaPath = parameter.GetMetaPath();
				string getExpression = GetPropertyPathByMetaPath(parameter, metaPath, false, true);
				initializeMetaPathParameterValuesMethodBody.Add($"MetaPathParameterValues.Add(\"{parameter.UId}\", () => {getExpression});");
			}
		}

		/// <summary>
		/// The method name is derived from the flow's name, so Flow1 gives Flow1ExpressionExecute.
		/// The declaration and its call sites must both use this helper so the two names stay the
		/// same.
		/// </summary>
		private string GetConditionalFlowExpressionExecuteMethodName(ProcessSchemaConditionalFlow conditionalFlow) {
			return conditionalFlow.Name + "ExpressionExecute";
		}

		/// <summary>
		/// Generates a parameterless bool method for each non-inherited conditional flow that has
		/// no ProcessActivitiesSelectedResults. An empty condition yields `return true;`. Otherwise
		/// the formula is converted to code and wrapped in Convert.ToBoolean.
		/// </summary>
		private void WriteConditionalFlowExpressionExecuteMethods(ProcessSchema processSchema,
			Collection<MethodCollectionItem> methodCollection) {
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (!flowElement.IsInherited) {
					var processCondition = flowElement as ProcessSchemaConditionalFlow;
					if (processCondition != null && processCondition.ProcessActivitiesSelectedResults.Count == 0) {
						string expression = (string.IsNullOrEmpty(processCondition.ConditionExpression))
							? "true"
							: string.Format("Convert.ToBoolean({0})",
								ConvertFormulaTaskBodyToCode(processSchema, processCondition.ConditionExpression));
						var bodyCollection = new Collection<string> {
							"return " + expression + ";"
						};
						methodCollection.Add(new MethodCollectionItem(
							GetConditionalFlowExpressionExecuteMethodName(processCondition),
							false, "bool", string.Empty, false, string.Empty, bodyCollection));
					}
				}
			}
		}

		/// <summary>
		/// Generates a string-returning method named Get plus the parameter name for each
		/// non-inherited execution context parameter, using the parameter's source value as the
		/// returned expression. An empty value returns string.Empty. A missing semicolon is added,
		/// so the value `a + b` becomes `return a + b;`.
		/// </summary>
		private void WriteProcessExecutionContextItemMethods(ProcessSchema processSchema,
			Collection<MethodCollectionItem> methodCollection) {
			foreach (ProcessSchemaParameter parameter in processSchema.ExecutionContexts) {
				if (!parameter.IsInherited) {
					string expression = parameter.SourceValue.Value;
					string expressionResult = "return ";
					if (string.IsNullOrEmpty(expression)) {
						expressionResult += "string.Empty;";
					} else {
						expressionResult = (expression.EndsWith(";"))
							? expressionResult + expression
							: expressionResult + expression + ";";
					}
					var bodyCollection = new Collection<string> {
						expressionResult
					};
					methodCollection.Add(new MethodCollectionItem(GetExecutionContextItemMethodName(parameter),
						false, "string", string.Empty, false, string.Empty, bodyCollection));
				}
			}
		}

		private string GetExecutionContextItemMethodName(ProcessSchemaParameter parameter) {
			return "Get" + parameter.Name;
		}

		/// <summary>
		/// Puts a new token node in front of each incoming flow of processElement. The existing
		/// flow is redirected into the token, and a fresh flow then links the token to the element.
		/// For example, a flow from Task1 into Gate produces the token Task1GateToken and the flow
		/// Task1GateTokenSequenceFlow. A null element is ignored.
		/// </summary>
		private void InsertTokenBeforeElement(ProcessSchema processSchema, ProcessSchemaFlowNode processElement,
			ProcessSchemaFlowElementCollection tokenCollection, ProcessSchemaFlowElementCollection newElementsCollection,
			bool checkSerializeToDBProperty = false) {
			if (processElement == null) {
				return;
			}
			var incomingsRemove = new Collection<ProcessSchemaSequenceFlow>();
			foreach (ProcessSchemaSequenceFlow incoming in processElement.Incomings) {
				// With the check enabled, flows from sources already marked SerializeToDB stay
				// attached directly, unless the source is a subprocess.
				if (checkSerializeToDBProperty && incoming.SourceRef.SerializeToDB &&
					(!(incoming.SourceRef is ProcessSchemaSubProcess))) {
					continue;
				}
				var newToken = new ProcessSchemaToken(processSchema) {
					UId = Guid.NewGuid(),
					Name = incoming.SourceRef.Name + processElement.Name + "Token",
					SerializeToDB = true
				};
				incoming.TargetRef = newToken;
				newToken.Incomings.Add(incoming);
				tokenCollection.Add(newToken);
				incomingsRemove.Add(incoming);
			}
			// Removal waits until the first loop finishes, because removing items inside it would
			// modify Incomings while it is being enumerated.
			foreach (ProcessSchemaSequenceFlow incomingRemove in incomingsRemove) {
				processElement.Incomings.Remove(incomingRemove);
			}
			// This loop connects every node in tokenCollection to the element, including any the
			// caller added before the call. Afterwards the tokens move into newElementsCollection
			// and tokenCollection is cleared.
			foreach (ProcessSchemaFlowNode newToken in tokenCollection) {
				var newSequence = new ProcessSchemaSequenceFlow {
					UId = Guid.NewGuid(),
					Name = newToken.Name + "SequenceFlow",
					SourceRef = newToken,
					TargetRef = processElement
				};
				newToken.Outgoings.Add(newSequence);
				processElement.Incomings.Add(newSequence);
				newElementsCollection.Add(newSequence);
			}
			newElementsCollection.AddRange(tokenCollection);
			tokenCollection.Clear();
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// These namespaces become the using directives of the generated file, so generated code
		/// can refer to the listed types without qualification.
		/// </summary>
		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection,
			ProcessSchema schema) {
			commonUsingCollection.Add("System");
			commonUsingCollection.Add("System.Collections.Generic");
			commonUsingCollection.Add("System.Collections.ObjectModel");
			commonUsingCollection.Add("System.Drawing");
			commonUsingCollection.Add("System.Globalization");
			commonUsingCollection.Add("Norlelia.Common");
			commonUsingCollection.Add("Norlelia.Core");
			commonUsingCollection.Add("Norlelia.Core.Configuration");
			commonUsingCollection.Add("Norlelia.Core.DB");
			commonUsingCollection.Add("Norlelia.Core.Entities");
			commonUsingCollection.Add("Norlelia.Core.Process");
			commonUsingCollection.Add("Norlelia.Core.Process.Configuration");
			commonUsingCollection.Add("Newtonsoft.Json");
			commonUsingCollection.Add("Newtonsoft.Json.Linq");
		}

		/// <summary>
		/// Resolves the parent schema in this order: the schema's own ParentSchema, then the
		/// manager's DefSchema when no parent name is given, and otherwise a lookup by ParentName.
		/// </summary>
		protected override void WriteSchemaClassBody(GeneratorContext context,
			SchemaCodeGeneratorResource<ProcessSchema> resource, GeneratorTokenVisibility sourceVisibility) {
			ProcessSchema schema = resource.Item;
			ProcessSchema parentSchema = schema.ParentSchema ?? (string.IsNullOrEmpty(resource.ParentName)
				? resource.Item.ProcessSchemaManager.DefSchema
				: resource.Item.ProcessSchemaManager.GetInstanceByName(resource.ParentName));
			WriteConstructorCollection(context, resource.SchemaName, GeneratorTokenVisibility.Public,
				GetConstructorCollection(resource.SchemaName, schema.IsEmbedded));
			var methodCollection = new Collection<MethodCollectionItem>();
			var publicMethodCollection = new Collection<MethodCollectionItem>();
			WriteSchemaInitializeMethods(resource, schema, methodCollection);
			WriteSchemaSequenceFlows(schema, methodCollection);
			WriteSchemaDataAssociations(schema, methodCollection);
			WriteSchemaFlowNodes(schema, methodCollection);
			AddSchemaClassMethods(schema, parentSchema, methodCollection);
			WriteMethodCollection(context, GeneratorTokenVisibility.Protected, methodCollection);
			// CreateProcess is emitted only for schemas that are not embedded. It calls a
			// constructor with just a UserConnection and uses resource.Name, while Clone uses
			// resource.SchemaName with the copy constructor from GetConstructorCollection.
			if (!schema.IsEmbedded) {
				publicMethodCollection.Add(
					new MethodCollectionItem("CreateProcess", true, "Process", "UserConnection userConnection", false,
						string.Empty, new Collection<string> {
							"return new " + resource.Name + "(userConnection);"
						}));
			}
			publicMethodCollection.Add(new MethodCollectionItem("Clone", true, "object", string.Empty, false,
				string.Empty, new Collection<string> {
					"return new " + resource.SchemaName + "(this);"
				}));
			AddGetParentRealUIdsMethod(publicMethodCollection, schema.RealUId);
			WriteMethodCollection(context, GeneratorTokenVisibility.Public, publicMethodCollection);
			// When WithoutProcessCode is set, the class keeps its methods but gets no process
			// code.
			if (WithoutProcessCode) {
				return;
			}
			WriteProcessCode(context, resource, sourceVisibility);
		}

		/// <summary>
		/// Emits only the case label for the start event's message. The statements under that label
		/// are added elsewhere.
		/// </summary>
		protected virtual void GenerateThrowEventMethodBody(ProcessSchemaStartMessageEvent startMessageEvent,
			Collection<string> throwEventMethodBody) {
			throwEventMethodBody.Add("\t\tcase \"" + startMessageEvent.Message + "\":");
		}

		/// <summary>
		/// Embedded schemas get a constructor that also takes the owner schema, and other schemas
		/// take just the manager. Both kinds also get a copy constructor whose source parameter has
		/// the schema's own type.
		/// </summary>
		protected virtual Collection<BaseMethodCollectionItem> GetConstructorCollection(string schemaName,
			bool isEmbedded) {
			var constructorCollection = new Collection<BaseMethodCollectionItem>();
			if (isEmbedded) {
				constructorCollection.Add(new BaseMethodCollectionItem(
					"ProcessSchemaManager processSchemaManager, ProcessBasedSchema ownerSchema", true,
					"processSchemaManager, ownerSchema"));
			} else {
				constructorCollection.Add(new BaseMethodCollectionItem("ProcessSchemaManager processSchemaManager",
					true, "processSchemaManager"));
			}
			constructorCollection.Add(new BaseMethodCollectionItem(schemaName + " source", true, "source"));
			return constructorCollection;
		}

		/// <summary>
		/// Builds the public lazy property for an intermediate catch signal event, along with its
		/// constructor assignments. The entity column filter travels as a JSON string literal.
		/// Boolean settings are lowered so they form C# literals, for example "True" becomes
		/// "true".
		/// </summary>
		protected virtual void WriteProcessIntermediateCatchSignalEventProperties(GeneratorContext context,
			Collection<PropertyCollectionItem> publicProperties, ProcessSchemaIntermediateCatchSignalEvent intermediateCatchSignalEvent) {
			string processClassName = "ProcessIntermediateCatchSignalEvent";
			string propertyName = intermediateCatchSignalEvent.Name;
			string privatePropertyName = "_" +
				StringUtilities.ToLowerCamelCase(propertyName);
			// This sets the schema element's flag before the constructor body is generated. As a
			// result, SerializeToDB = true is emitted whenever the schema itself also serializes.
			intermediateCatchSignalEvent.SerializeToDB = true;
			string entityChangedColumnsJson = string.Empty;
			if (intermediateCatchSignalEvent.EntityChangedColumns != null) {
				// Type names are written with simple assembly names so that the serialized column
				// objects carry their concrete types in the JSON. A null column set yields an
				// empty string literal.
				entityChangedColumnsJson = JsonConvert.SerializeObject(
					intermediateCatchSignalEvent.EntityChangedColumns,
					Formatting.None,
					new JsonSerializerSettings {
						TypeNameHandling = TypeNameHandling.All,
						TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle
							.Simple
					});
			}
			var constructorArgumentBody = new Collection<string> {
				"Message = \"" + intermediateCatchSignalEvent.Message + "\"",
				"WaitingRandomSignal = " + intermediateCatchSignalEvent.WaitingRandomSignal.ToString(CultureInfo.InvariantCulture).ToLower(),
				"WaitingEntitySignal = " + intermediateCatchSignalEvent.WaitingEntitySignal.ToString(CultureInfo.InvariantCulture).ToLower(),
				string.Format("EntitySchemaUId = {0}",
					GeneratorUtilities.GenerateValue(intermediateCatchSignalEvent.EntitySchemaUId)),
				"EntitySignal = EntityChangeType." + intermediateCatchSignalEvent.EntitySignal,
				"HasEntityColumnChange = " + intermediateCatchSignalEvent.HasEntityColumnChange.ToString(CultureInfo.InvariantCulture).ToLower(),
				"HasEntityFilters = " + intermediateCatchSignalEvent.HasEntityFilters.ToString(CultureInfo.InvariantCulture).ToLower(),
				"EntityChangedColumns = " + GeneratorUtilities.GenerateValue(entityChangedColumnsJson)
			};
			GenerateProcessActivityParameterInitializer(intermediateCatchSignalEvent.ProcessSchema, intermediateCatchSignalEvent, constructorArgumentBody);
			Collection<string> propertyInitialized = GenerateProcessActivityConstructorBody(
				intermediateCatchSignalEvent, privatePropertyName, constructorArgumentBody);
			// WriteFlowNodePropertyType may return a different class name. The property type and
			// the lazy getter below use that returned name.
			processClassName = WriteFlowNodePropertyType(context, intermediateCatchSignalEvent, propertyInitialized,
				processClassName);
			Collection<string> writePropertyReadBody = new Collection<string> {
				string.Format(
					"return {0} ?? (({0}) = new {1}(UserConnection, this) {{ ExecutedEventHandler = OnExecuted }});",
					privatePropertyName, processClassName)
			};
			publicProperties.Add(new PropertyCollectionItem(intermediateCatchSignalEvent.Name, processClassName,
				writePropertyReadBody, new FieldToken(privatePropertyName, processClassName)));
		}

		/// <summary>
		/// Gateways get no enqueue here. Other nodes queue the next signal event's name. When
		/// isActivityConditionalFlow is true, a closing brace is emitted, so the matching
		/// conditional block must already have been opened in executedMethodBody.
		/// </summary>
		protected virtual void PrepareNextIntermediateCatchSignalEvent(ProcessSchemaFlowNode flowNode,
			ProcessSchemaIntermediateCatchSignalEvent nextFlowNode, Collection<string> executedMethodBody, bool isActivityConditionalFlow) {
			if (flowNode.GetType() == typeof(ProcessSchemaParallelGateway) ||
				flowNode.GetType() == typeof(ProcessSchemaExclusiveGateway) ||
				flowNode.GetType() == typeof(ProcessSchemaInclusiveGateway) ||
				flowNode.GetType() == typeof(ProcessSchemaEventBasedGateway)) {
				return;
			}
			executedMethodBody.Add(string.Format("\t\t\te.Context.QueueTasks.Enqueue(\"{0}\");", nextFlowNode.Name));
			if (isActivityConditionalFlow) {
				executedMethodBody.Add("\t\t\t}");
			}
		}

		/// <summary>
		/// This mirrors the signal-event version for timer events, with the same gateway exclusion
		/// and the same closing-brace rule.
		/// </summary>
		protected virtual void PrepareNextIntermediateCatchTimerEvent(ProcessSchemaFlowNode flowNode,
			ProcessSchemaIntermediateCatchTimerEvent nextFlowNode, Collection<string> executedMethodBody,
			bool isActivityConditionalFlow) {
			if (flowNode.GetType() == typeof(ProcessSchemaParallelGateway) ||
				flowNode.GetType() == typeof(ProcessSchemaExclusiveGateway) ||
				flowNode.GetType() == typeof(ProcessSchemaInclusiveGateway) ||
				flowNode.GetType() == typeof(ProcessSchemaEventBasedGateway)) {
				return;
			}
			executedMethodBody.Add(string.Format("\t\t\te.Context.QueueTasks.Enqueue(\"{0}\");", nextFlowNode.Name));
			if (isActivityConditionalFlow) {
				executedMethodBody.Add("\t\t\t}");
			}
		}

		/// <summary>
		/// The generated code sets SenderName to the task's name before executing it. The
		/// exclusive-gateway merging code then goes into the executed handler.
		/// </summary>
		protected virtual void PrepareUserTaskActivity(ProcessSchema schema, ProcessSchemaUserTask userTask,
			Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", userTask.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", userTask.Name));
			PrepareExclusiveGatewayMerginBehaviour(userTask, executedMethodBody);
		}

		protected virtual void PrepareEndEventActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
			Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			executedMethodBody.Add("\t\t\tCompleteProcess();");
		}

		/// <summary>
		/// Returns the lines of a lazy getter that creates the activity with an object initializer.
		/// SerializeToDB is true only when both the schema and the activity serialize, so a
		/// non-serializing schema with a serializing activity gives false. Empty advanced
		/// properties are skipped and a trailing comma is added where missing. No tab indent is
		/// added here, unlike GenerateFlowElementObjectInitializer.
		/// </summary>
		protected Collection<string> GenerateProcessActivityObjectInitializer(ProcessSchemaFlowNode processActivity,
			string fieldName, string typeName, Collection<string> advancedProperties = null, string type = null,
			string name = null) {
			string typeToUse = type;
			string nameToUse = name;
			if (string.IsNullOrEmpty(typeToUse)) {
				typeToUse = processActivity.GetType().Name;
			}
			if (string.IsNullOrEmpty(nameToUse)) {
				nameToUse = processActivity.Name;
			}
			bool isSerializeToDB = processActivity.ProcessSchema.SerializeToDB == processActivity.SerializeToDB &&
				processActivity.SerializeToDB;
			var propertyInitialized = new Collection<string> {
				string.Format("return {0} ?? ({0} = new {1}(UserConnection) {{", fieldName, typeName),
				"\tUId = Guid.NewGuid(),",
				"\tOwner = this,",
				"\tType = \"" + typeToUse + "\",",
				"\tName = \"" + nameToUse + "\",",
				"\tSerializeToDB = " + (isSerializeToDB ? "true," : "false,"),
				"\tIsLogging = " + (processActivity.IsLogging ? "true," : "false,"),
				"\tSchemaElementUId = " + GeneratorUtilities.GenerateValue(processActivity.UId) + ",",
				"\tCreatedInSchemaUId = InternalSchemaUId,",
				"\tExecutedEventHandler = OnExecuted,",
			};
			if (advancedProperties != null) {
				foreach (string advancedProperty in advancedProperties) {
					if (!string.IsNullOrEmpty(advancedProperty)) {
						string advancedPropertyModified = (advancedProperty.EndsWith(","))
							? advancedProperty
							: advancedProperty + ",";
						propertyInitialized.Add(advancedPropertyModified);
					}
				}
			}
			propertyInitialized.Add("});");
			return propertyInitialized;
		}

		/// <summary>
		/// Returns constructor statements that refer to a `process` variable. The generated
		/// constructor must therefore have that variable in scope.
		/// </summary>
		protected Collection<string> GenerateProcessActivityConstructorBody(
			ProcessSchemaFlowNode processActivity, string fieldName,
			Collection<string> advancedProperties = null, string type = null, string name = null) {
			string typeToUse = type;
			string nameToUse = name;
			if (string.IsNullOrEmpty(typeToUse)) {
				typeToUse = processActivity.GetType().Name;
			}
			if (string.IsNullOrEmpty(nameToUse)) {
				nameToUse = processActivity.Name;
			}
			var constructorBody = new Collection<string>();
			constructorBody.AddRange(new Collection<string> {
				"UId = Guid.NewGuid();",
				"Owner = process;",
				"Type = \"" + typeToUse + "\";",
				"Name = \"" + nameToUse + "\";",
				"IsLogging = " + (processActivity.IsLogging ? "true;" : "false;"),
				"SchemaElementUId = " + GeneratorUtilities.GenerateValue(processActivity.UId) + ";",
				"CreatedInSchemaUId = process.InternalSchemaUId;"
			});
			// The SerializeToDB assignment is emitted only when it is true, so otherwise the field
			// keeps its default.
			if (processActivity.ProcessSchema.SerializeToDB == processActivity.SerializeToDB &&
				processActivity.SerializeToDB) {
				constructorBody.Add("SerializeToDB = true;");
			}
			if (advancedProperties != null) {
				foreach (string advancedProperty in advancedProperties) {
					if (!string.IsNullOrEmpty(advancedProperty)) {
						// A semicolon is always appended to each advanced property, so the inputs
						// must not already end with one. For example, `Message = "x"` becomes
						// `Message = "x";`.
						constructorBody.Add(advancedProperty + ";");
					}
				}
			}
			return constructorBody;
		}

		/// <summary>
		/// Works like GenerateProcessActivityObjectInitializer for any flow element, but passes the
		/// given constructor arguments and emits no SerializeToDB entry. IsLogging appears only for
		/// flow nodes that have logging enabled. Advanced properties get a tab indent and a
		/// trailing comma.
		/// </summary>
		protected Collection<string> GenerateFlowElementObjectInitializer(ProcessSchemaFlowElement flowElement,
				string fieldName, string typeName, Collection<string> advancedProperties = null, string type = null,
				string name = null, string constructorArguments = null) {
			string typeToUse = type;
			string nameToUse = name;
			string constructorArgumentsToUse = constructorArguments ?? string.Empty;
			if (string.IsNullOrEmpty(typeToUse)) {
				typeToUse = flowElement.GetType().Name;
			}
			if (string.IsNullOrEmpty(nameToUse)) {
				nameToUse = flowElement.Name;
			}
			var propertyInitialized = new Collection<string> {
				string.Format("return {0} ?? ({0} = new {1}({2}) {{", fieldName, typeName, constructorArgumentsToUse),
				"\tUId = Guid.NewGuid(),",
				"\tOwner = this,",
				"\tType = \"" + typeToUse + "\",",
				"\tName = \"" + nameToUse + "\",",
				"\tSchemaElementUId = " + GeneratorUtilities.GenerateValue(flowElement.UId) + ",",
				"\tCreatedInSchemaUId = InternalSchemaUId,",
				"\tExecutedEventHandler = OnExecuted,"
			};
			var flowNode = flowElement as ProcessSchemaFlowNode;
			if (flowNode != null && flowNode.IsLogging) {
				propertyInitialized.Add("\tIsLogging = true,");
			}
			if (advancedProperties != null) {
				foreach (string advancedProperty in advancedProperties) {
					if (!string.IsNullOrEmpty(advancedProperty)) {
						string advancedPropertyModified = "\t" + (advancedProperty.EndsWith(",")
							? advancedProperty
							: advancedProperty + ",");
						propertyInitialized.Add(advancedPropertyModified);
					}
				}
			}
			propertyInitialized.Add("});");
			return propertyInitialized;
		}

		protected virtual void PrepareScriptTaskActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
			Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			// The script is passed as a method group named after the node. For example, Script1
			// gives `result = Script1.Execute(context, Script1Execute);`.
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context, {0}Execute);", flowNode.Name));
		}

		/// <summary>
		/// A nested class named after the element plus FlowElement is generated only for
		/// parametrized elements that have at least one parameter. Other elements use
		/// parentClassName directly. The count passed to CloseOpenedTokens matches the region and
		/// class opened above.
		/// </summary>
		protected virtual string WriteFlowElementPropertyType(GeneratorContext context,
			ProcessSchemaBaseElement baseElement, string parentClassName = "ProcessFlowElement") {
			string className = baseElement.Name + "FlowElement";
			if (!(baseElement is IParametrizedProcessSchemaElement)) {
				return parentClassName;
			}
			var parametrizedElement = baseElement as IParametrizedProcessSchemaElement;
			if (parametrizedElement.Parameters.Count == 0) {
				return parentClassName;
			}
			WriteClassRegion(context, className, GeneratorTokenVisibility.Private);
			WriteClassName(context, className, parentClassName, false, false,
				string.Empty, string.Empty,
				GeneratorTokenVisibility.Public, GetExcludeDocumentationSection());
			var publicProperties = new Collection<PropertyCollectionItem>();
			foreach (ProcessSchemaParameter parameter in parametrizedElement.Parameters) {
				WriteProcessParameterProperties(publicProperties, parameter);
			}
			WritePropertyCollection(context, GeneratorTokenVisibility.Public, publicProperties);
			context.CloseOpenedTokens(2);
			return className;
		}

		/// <summary>
		/// Returns the name of the schema that owns the node. Overrides can supply a different
		/// name.
		/// </summary>
		protected virtual string GetFlowNodeProcessSchemaName(ProcessSchemaFlowNode flowNode) {
			return flowNode.ProcessSchema.Name;
		}

		#endregion
	}
}
