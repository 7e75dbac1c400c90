/*
 * Turns the non-inherited lane sets, lanes, artifacts and flow nodes of a ProcessSchema into
 * generated factory methods. WriteSchemaFlowNodes walks lane sets, then artifacts, then flow
 * elements, and hands each one to a writer chosen by its type. Each writer builds the lines of a
 * method body that creates the element with `new X(this) { ... }` and sets its properties. If the
 * element has parameters, the body also calls an Initialize...Parameters method. The writer then
 * appends a MethodCollectionItem named "Create{element name}{kind}" to the protectedMethods
 * collection that the caller passed in. That collection is the only shared state, so the generated
 * methods follow the traversal order.
 */
namespace Norlelia.Core.Process
{
	#region Imports

	using System.Collections.ObjectModel;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;

	#endregion

	#region Class: ProcessSchemaGenerator

	/// <summary>
	/// Generates instances of <see cref="ProcessSchema"/> class.
	/// </summary>
	public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema>
	{

		#region Methods: Private

		/// <summary>
		/// Writes schema flow nodes in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <param name="protectedMethods">Protected method name list.</param>
		private void WriteSchemaFlowNodes(ProcessSchema processSchema,
				Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			// First pass: lane sets. Inherited lane sets are skipped along with all their lanes,
			// because the lanes are only reached through their own lane set.
			foreach (ProcessSchemaLaneSet laneSet in processSchema.LaneSets) {
				if (!laneSet.IsInherited) {
					// The lane set's ParentSchema is set to the process schema's parent before it
					// is written. Lanes inside it are passed on without this assignment.
					laneSet.ParentSchema = processSchema.ParentSchema;
					// The lane set itself is written first, then each of its lanes in collection
					// order, so a lane set's method always comes before the methods of its lanes.
					WriteSchemaContainer(laneSet, protectedMethods);
					foreach (ProcessSchemaLane lane in laneSet.Lanes) {
						WriteSchemaContainer(lane, protectedMethods);
					}
				}
			}
			// Second pass: artifacts. Associations, text annotations and groups have their own
			// writers. Any other artifact type falls through to the generic container writer.
			foreach (ProcessSchemaArtifact artifact in processSchema.Artifacts) {
				if (!artifact.IsInherited) {
					// The checks use `is`, so subclasses of these three artifact types also take
					// the specialised branch. Only the final else branch changes the artifact's
					// ParentSchema.
					if (artifact is ProcessSchemaAssociation) {
						WriteSchemaAssociation(artifact, protectedMethods);
					} else if (artifact is ProcessSchemaTextAnnotation) {
						WriteSchemaTextAnnotation(artifact, protectedMethods);
					} else if (artifact is ProcessSchemaGroup) {
						WriteSchemaGroup(artifact as ProcessSchemaGroup, protectedMethods);
					} else {
						// Only artifacts of an unrecognised kind get ParentSchema reassigned
						// before WriteSchemaContainer, which matches how lane sets are handled
						// above.
						artifact.ParentSchema = processSchema.ParentSchema;
						WriteSchemaContainer(artifact, protectedMethods);
					}
				}
			}
			// Third pass: flow elements from GetFlowElements(). Elements that are not
			// ProcessSchemaFlowNode instances produce no method in this loop, and neither do
			// inherited ones.
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (!flowElement.IsInherited) {
					// The `as` cast with a null check filters out non-node flow elements without
					// throwing.
					var flowNode = flowElement as ProcessSchemaFlowNode;
					if (flowNode != null) {
						// The runtime type is captured once and compared with `==` against exact
						// types below. A class derived from, say, ProcessSchemaUserTask matches
						// none of those branches and gets no method here.
						var processNodeType = flowNode.GetType();
						// ParentSchema is reassigned for every non-inherited node before dispatch,
						// even for a node whose exact type matches no branch below.
						flowNode.ParentSchema = processSchema.ParentSchema;
						// The branches are separate `if` statements rather than `else if`, but the
						// exact-type tests are mutually exclusive, so each of them can match at
						// most once per node.
						if (processNodeType == typeof(ProcessSchemaDataObject)) {
							var dataObject = flowNode as ProcessSchemaDataObject;
							WriteSchemaDataObject(protectedMethods, dataObject);
						}
						// Script tasks are the one case tested with `is` instead of exact type, so
						// subclasses of ProcessSchemaScriptTask are written too.
						// WriteSchemaScriptTask takes its type and variable names from the runtime
						// type for that reason.
						if (flowElement is ProcessSchemaScriptTask) {
							var scriptTask = flowElement as ProcessSchemaScriptTask;
							WriteSchemaScriptTask(protectedMethods, scriptTask);
						}
						if (processNodeType == typeof(ProcessSchemaUserTask)) {
							var userTask = flowNode as ProcessSchemaUserTask;
							WriteSchemaUserTask(protectedMethods, userTask);
						}
						if (processNodeType == typeof(ProcessSchemaServiceTask)) {
							var serviceTask = flowNode as ProcessSchemaServiceTask;
							WriteSchemaServiceTask(protectedMethods, serviceTask);
						}
						// Plain sub-processes and event sub-processes share one branch. Neither
						// gets a dedicated factory writer; both are written as containers after
						// the SerializeToDB check.
						if (processNodeType == typeof(ProcessSchemaSubProcess) ||
								processNodeType == typeof(ProcessSchemaEventSubProcess)) {
							var subProcess = flowNode as ProcessSchemaSubProcess;
							// The check runs before the container is written. If it fails, the
							// exception stops the whole traversal, and methods already added to
							// protectedMethods stay in the collection.
							ValidateSerializeToDBProperty(subProcess);
							WriteSchemaContainer(subProcess, protectedMethods);
						}
						if (processNodeType == typeof(ProcessSchemaStartEvent)) {
							var startEvent = flowNode as ProcessSchemaStartEvent;
							WriteSchemaStartEvent(protectedMethods, startEvent);
						}
						if (processNodeType == typeof(ProcessSchemaStartMessageEvent)) {
							var messageStartEvent = flowNode as ProcessSchemaStartMessageEvent;
							WriteSchemaStartMessageEvent(protectedMethods, messageStartEvent);
						}
						if (processNodeType == typeof(ProcessSchemaStartSignalEvent)) {
							var startSignalEvent = flowNode as ProcessSchemaStartSignalEvent;
							WriteSchemaStartSignalEvent(protectedMethods, startSignalEvent);
						}
						if (processNodeType == typeof(ProcessSchemaIntermediateThrowMessageEvent)) {
							var throwMessageEvent = flowNode as ProcessSchemaIntermediateThrowMessageEvent;
							WriteSchemaIntermediateThrowMessageEvent(protectedMethods, throwMessageEvent);
						}
						if (processNodeType == typeof(ProcessSchemaIntermediateThrowSignalEvent)) {
							var throwSignalEvent = flowNode as ProcessSchemaIntermediateThrowSignalEvent;
							WriteSchemaIntermediateThrowSignalEvent(protectedMethods, throwSignalEvent);
						}
						if (processNodeType == typeof(ProcessSchemaIntermediateCatchMessageEvent)) {
							var catchMessageEvent = flowNode as ProcessSchemaIntermediateCatchMessageEvent;
							WriteSchemaIntermediateCatchMessageEvent(protectedMethods, catchMessageEvent);
						}
						if (processNodeType == typeof(ProcessSchemaIntermediateCatchSignalEvent)) {
							var catchSignalEvent = flowNode as ProcessSchemaIntermediateCatchSignalEvent;
							WriteSchemaIntermediateCatchSignalEvent(protectedMethods, catchSignalEvent);
						}
						if (processNodeType == typeof(ProcessSchemaIntermediateCatchTimerEvent)) {
							var catchTimerEvent = flowNode as ProcessSchemaIntermediateCatchTimerEvent;
							WriteSchemaIntermediateCatchTimerEvent(protectedMethods, catchTimerEvent);
						}
						if (processNodeType == typeof(ProcessSchemaEndEvent)) {
							var endEvent = flowNode as ProcessSchemaEndEvent;
							WriteSchemaEndEvent(protectedMethods, endEvent);
						}
						if (processNodeType == typeof(ProcessSchemaTerminateEvent)) {
							var terminateEvent = flowNode as ProcessSchemaTerminateEvent;
							WriteSchemaTerminateEvent(protectedMethods, terminateEvent);
						}
						if (processNodeType == typeof(ProcessSchemaParallelGateway)) {
							var gateway = flowNode as ProcessSchemaParallelGateway;
							WriteSchemaParallelGateway(protectedMethods, gateway);
						}
						if (processNodeType == typeof(ProcessSchemaExclusiveGateway)) {
							var gateway = flowNode as ProcessSchemaExclusiveGateway;
							WriteSchemaExclusiveGateway(protectedMethods, gateway);
						}
						if (processNodeType == typeof(ProcessSchemaInclusiveGateway)) {
							var gateway = flowNode as ProcessSchemaInclusiveGateway;
							WriteSchemaInclusiveGateway(protectedMethods, gateway);
						}
						if (processNodeType == typeof(ProcessSchemaEventBasedGateway)) {
							var gateway = flowNode as ProcessSchemaEventBasedGateway;
							WriteSchemaEventBasedGateway(protectedMethods, gateway);
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes schema parallel gateway in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="gateway">Schema parallel gateway.</param>
		private void WriteSchemaParallelGateway(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaParallelGateway gateway) {
			// The body is four strings: the initializer opening, one string holding all generated
			// property assignments, the closing "};" and the return. GenerateProperties writes the
			// gateway's properties except the excluded names ManagerItem, Manager and
			// ContainerType. GenerateExtendedTypeValue is passed through to it as a delegate.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaParallelGateway gateway = new ProcessSchemaParallelGateway(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(gateway, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType"),
				"};",
				"return gateway;"
			};
			// Example: a gateway named "Gateway1" yields a method "CreateGateway1ParallelGateway"
			// declared to return ProcessSchemaParallelGateway. The remaining constructor arguments
			// are the same fixed values used by most writers in this class.
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}ParallelGateway", gateway.Name), "ProcessSchemaParallelGateway", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema exclusive gateway in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="gateway">Schema exclusive gateway.</param>
		private void WriteSchemaExclusiveGateway(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaExclusiveGateway gateway) {
			// Same shape as the parallel gateway writer, but "Default" is also excluded, so the
			// generated initializer never assigns the exclusive gateway's Default property.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaExclusiveGateway gateway = new ProcessSchemaExclusiveGateway(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(gateway, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Default"),
				"};",
				"return gateway;"
			};
			// Example: an exclusive gateway named "CheckAmount" becomes the method
			// "CreateCheckAmountExclusiveGateway".
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}ExclusiveGateway", gateway.Name), "ProcessSchemaExclusiveGateway", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema inclusive gateway in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="gateway">Schema inclusive gateway.</param>
		private void WriteSchemaInclusiveGateway(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaInclusiveGateway gateway) {
			// As with the exclusive gateway, "Default" is left out of the generated property list.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaInclusiveGateway gateway = new ProcessSchemaInclusiveGateway(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(gateway, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Default"),
				"};",
				"return gateway;"
			};
			// The name suffix "InclusiveGateway" keeps this method apart from gateways of other
			// kinds that might share the same element name.
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}InclusiveGateway", gateway.Name), "ProcessSchemaInclusiveGateway", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema event based gateway in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="gateway">Schema event based gateway.</param>
		private void WriteSchemaEventBasedGateway(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaEventBasedGateway gateway) {
			// Uses the same exclusion list as the parallel gateway, so every remaining property of
			// the event-based gateway is emitted.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaEventBasedGateway gateway = new ProcessSchemaEventBasedGateway(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(gateway, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType"),
				"};",
				"return gateway;"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}EventBasedGateway", gateway.Name), "ProcessSchemaEventBasedGateway", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Проверяет согласованность значения свойства SerializeToDB
		/// </summary>
		/// <param name="processActivity">Действие процесса.</param>
		private void ValidateSerializeToDBProperty(ProcessSchemaActivity processActivity)
		{
			// The check fails only when the activity asks for DB serialization and its owning
			// process schema does not. With activity true and schema false it throws. With
			// activity false, or with both true, it passes. The exception message comes from a
			// localizable resource, and the activity name goes in as the second argument.
			if (processActivity.SerializeToDB && !processActivity.ProcessSchema.SerializeToDB) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Core",
						"ProcessSchemaActivity.Exception.InvalidSerializeToDBPropertyValue"), processActivity.Name);
			}
		}

		/// <summary>
		/// Writes schema user task in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="userTask">Schema user task.</param>
		private void WriteSchemaUserTask(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaUserTask userTask) {
			// A user task is validated before any of its code is built, so an inconsistent
			// SerializeToDB setting throws before anything is added for this task.
			ValidateSerializeToDBProperty(userTask);
			// Parameters, ParameterExpressions, ImageList and ImageName are excluded from the
			// initializer. When Parameters is non-empty, a call to
			// Initialize{Name}Parameters(schemaTask) follows the initializer. Otherwise that slot
			// holds an empty string, so the body always has five entries. Example: "Approve" with
			// two parameters emits "InitializeApproveParameters(schemaTask);".
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaUserTask schemaTask = new ProcessSchemaUserTask(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(userTask, 4, GenerateExtendedTypeValue,
						"ParameterExpressions", "ManagerItem", "Manager", "ContainerType", "Parameters", "ImageList",
						"ImageName"),
				"};",
				userTask.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(schemaTask);",
								userTask.Name) : string.Empty,
				"return schemaTask;"
			};
			// The method is named Create{Name}UserTask. It is declared to return
			// ProcessSchemaUserTask, which is also the exact runtime type, because the dispatcher
			// only sends exact ProcessSchemaUserTask instances here.
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}UserTask", userTask.Name), "ProcessSchemaUserTask", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema script task in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="scriptTask">Schema script task.</param>
		private void WriteSchemaScriptTask(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaScriptTask scriptTask) {
			// The script's Body bytes are turned into source text here because Body and ZipBody
			// are excluded from GenerateProperties. The result is written by hand as the ZipBody
			// assignment.
			string scriptBodyString = GeneratorUtilities.GetByteArrayStringForCodeGeneration(scriptTask.Body);
			// The runtime type name is used instead of a literal so that subclasses, which the
			// `is` test in the dispatcher lets through, are created with their own type.
			string typeName = scriptTask.GetType().Name;
			// The first "ProcessSchema".Length characters (13) are stripped to form the variable
			// name. For example, "ProcessSchemaScriptTask" becomes "ScriptTask". The same text
			// also serves as the method-name suffix. This assumes the type name starts with that
			// prefix; a name shorter than 13 characters makes Remove throw.
			string taskVariableName = typeName.Remove(0, "ProcessSchema".Length);
			// The second entry holds the property block, then a comma, then the ZipBody assignment
			// and the closing "};" together. That is why no separate "};" entry follows. Its
			// "\r\n" and tab sequences set the line layout inside this one string. When the task
			// has parameters, the Initialize call passes the derived variable name.
			Collection<string> methodBody = new Collection<string> {
				string.Format(CultureInfo.InvariantCulture, "{0} {1} = new {0}(this) {{", typeName,
						taskVariableName),
				"\t" + GeneratorUtilities.GenerateProperties(scriptTask, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "Body", "ContainerType", "Parameters",
						"ZipBody") + ",\r\n" +
						"\t\t\t\tZipBody = " + scriptBodyString + "\r\n" + "\t\t\t};",
				scriptTask.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters({1});",
								scriptTask.Name, taskVariableName) : string.Empty,
				"return " + taskVariableName + ";"
			};
			// This uses a different MethodCollectionItem constructor from the other writers, with
			// an extra false after the name. The return type is the runtime type name computed
			// above. Example: task "SendMail" of exact type ProcessSchemaScriptTask gives
			// "CreateSendMailScriptTask".
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}{1}", scriptTask.Name, taskVariableName), false, typeName, string.Empty, false,
					string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema service task in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="serviceTask">Schema service task.</param>
		private void WriteSchemaServiceTask(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaServiceTask serviceTask) {
			// A service task is not put through the SerializeToDB check, unlike user tasks and
			// sub-processes. Only Parameters is excluded beyond the common three names, and the
			// parameter initializer call is added only when parameters exist.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaServiceTask serviceTask = new ProcessSchemaServiceTask(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(serviceTask, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters"),
				"};",
				serviceTask.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(serviceTask);",
								serviceTask.Name) : string.Empty,
				"return serviceTask;"
			};
			// Example: service task "CallApi" becomes the method "CreateCallApiServiceTask",
			// returning ProcessSchemaServiceTask.
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.
					Format(CultureInfo.InvariantCulture, "Create{0}ServiceTask", serviceTask.Name),
					"ProcessSchemaServiceTask", string.Empty, false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema start event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="startEvent">Schema start event.</param>
		private void WriteSchemaStartEvent(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaStartEvent startEvent) {
			// ImageList and ImageName are excluded here as for user, end and terminate events.
			// Parameters are applied through the separate Initialize call rather than in the
			// initializer.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaStartEvent schemaStartEvent = new ProcessSchemaStartEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(startEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters", "ImageList", "ImageName"),
				"};",
				startEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(schemaStartEvent);",
								startEvent.Name) : string.Empty,
				"return schemaStartEvent;"
			};
			// The "StartEvent" suffix is passed as a format argument, and the return type is read
			// from the runtime type. The dispatcher only calls this for exact
			// ProcessSchemaStartEvent instances, so that type name is always
			// "ProcessSchemaStartEvent".
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}{1}", startEvent.Name, "StartEvent"), startEvent.GetType().Name, string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema start message event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="messageStartEvent">Schema start message event.</param>
		private void WriteSchemaStartMessageEvent(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaStartMessageEvent messageStartEvent) {
			// Follows the common pattern. The initializer keeps ImageList and ImageName, because
			// only the common three names and Parameters are excluded.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaStartMessageEvent schemaStartMessageEvent = new ProcessSchemaStartMessageEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(messageStartEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters"),
				"};",
				messageStartEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture,
								"Initialize{0}Parameters(schemaStartMessageEvent);", messageStartEvent.Name) : string.Empty,
				"return schemaStartMessageEvent;"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}StartMessageEvent", messageStartEvent.Name), "ProcessSchemaStartMessageEvent", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema start signal event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="signalStartEvent">Schema start signal event.</param>
		private void WriteSchemaStartSignalEvent(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaStartSignalEvent signalStartEvent) {
			// The constructor argument text is chosen up front. A non-interrupting event is built
			// with "(this)", an interrupting one with "(this, true)".
			string referenceString = "this";
			if (signalStartEvent.IsInterrupting) {
		        	referenceString = "this, true";
            }
			// The header and the property block are joined with `+` into a single entry, so the
			// opening brace and the properties share one string. EntityFilters and
			// EntityChangedColumns are excluded from the generated properties.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaStartSignalEvent schemaStartSignalEvent =" +
						" new ProcessSchemaStartSignalEvent(" + referenceString + ") {" +
				"\t" + GeneratorUtilities.GenerateProperties(signalStartEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters", "EntityFilters",
						"EntityChangedColumns"),
				"};"
			};
			// Each changed column becomes its own Add statement after the initializer, in
			// collection order. An empty collection adds no lines. Example: columns "Name" and
			// "Owner" give two statements adding "Name" and then "Owner".
			foreach (string columnName in signalStartEvent.EntityChangedColumns) {
				methodBody.Add("schemaStartSignalEvent.EntityChangedColumns.Add(\"" + columnName + "\");");
			}
			// The parameter call, or an empty string, is appended after the column lines, so the
			// generated code initializes parameters only once the changed-column list is filled.
			methodBody.Add(signalStartEvent.Parameters.Count > 0 ?
					string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(schemaStartSignalEvent);",
							signalStartEvent.Name) : string.Empty);
			// The return comes last. Because the list is built with Add after the column loop, the
			// body length varies with the number of changed columns.
			methodBody.Add("return schemaStartSignalEvent;");
			// Example: start signal "OnAccountChanged" becomes
			// "CreateOnAccountChangedStartSignalEvent", returning ProcessSchemaStartSignalEvent.
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}StartSignalEvent", signalStartEvent.Name), "ProcessSchemaStartSignalEvent", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema intermediate throw message event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="throwMessageEvent">Schema intermediate throw message event.</param>
		private void WriteSchemaIntermediateThrowMessageEvent(
				Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaIntermediateThrowMessageEvent throwMessageEvent) {
			// Follows the common event pattern: excluded names ManagerItem, Manager, ContainerType
			// and Parameters, then an optional Initialize{Name}Parameters(schemaThrowMessageEvent)
			// call.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaIntermediateThrowMessageEvent schemaThrowMessageEvent" +
						" = new ProcessSchemaIntermediateThrowMessageEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(throwMessageEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters"),
				"};",
				throwMessageEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture,
								"Initialize{0}Parameters(schemaThrowMessageEvent);", throwMessageEvent.Name) : string.Empty,
				"return schemaThrowMessageEvent;"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}IntermediateThrowMessageEvent", throwMessageEvent.Name),
					"ProcessSchemaIntermediateThrowMessageEvent", string.Empty, false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema intermediate throw signal event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="throwSignalEvent">Schema intermediate throw signal event.</param>
		private void WriteSchemaIntermediateThrowSignalEvent(
				Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaIntermediateThrowSignalEvent throwSignalEvent) {
			// Unlike the signal start and catch events, the throw signal event emits no
			// EntityChangedColumns lines and excludes no entity properties.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaIntermediateThrowSignalEvent schemaThrowSignalEvent" +
						" = new ProcessSchemaIntermediateThrowSignalEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(throwSignalEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters"),
				"};",
				throwSignalEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture,
								"Initialize{0}Parameters(schemaThrowSignalEvent);", throwSignalEvent.Name) : string.Empty,
				"return schemaThrowSignalEvent;"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}IntermediateThrowSignalEvent", throwSignalEvent.Name), "ProcessSchemaIntermediateThrowSignalEvent", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema intermediate catch message event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="catchMessageEvent">Schema intermediate catch message event.</param>
		private void WriteSchemaIntermediateCatchMessageEvent(
			Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
			ProcessSchemaIntermediateCatchMessageEvent catchMessageEvent) {

			// Follows the same five-entry layout as the throw events, with the variable named
			// schemaCatchMessageEvent.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaIntermediateCatchMessageEvent schemaCatchMessageEvent" +
				" = new ProcessSchemaIntermediateCatchMessageEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(catchMessageEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters"),
				"};",
				catchMessageEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture,
								"Initialize{0}Parameters(schemaCatchMessageEvent);", catchMessageEvent.Name) : string.Empty,
				"return schemaCatchMessageEvent;"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}IntermediateCatchMessageEvent", catchMessageEvent.Name),
					"ProcessSchemaIntermediateCatchMessageEvent", string.Empty, false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema intermediate catch signal event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="catchSignalEvent">Schema intermediate catch signal event.</param>
		private void WriteSchemaIntermediateCatchSignalEvent(
			Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
			ProcessSchemaIntermediateCatchSignalEvent catchSignalEvent) {

			// Entity, EntityFilters and EntityChangedColumns are all excluded from the generated
			// properties. Only EntityChangedColumns is then written back, as separate Add
			// statements below.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaIntermediateCatchSignalEvent schemaCatchSignalEvent" +
						" = new ProcessSchemaIntermediateCatchSignalEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(catchSignalEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters", "Entity", "EntityFilters", 
						"EntityChangedColumns"),
				"};"
			};
			// One Add statement is emitted per column, after the initializer closes, so the
			// collection is filled on the constructed object rather than assigned.
			foreach (string columnName in catchSignalEvent.EntityChangedColumns) {
				methodBody.Add("schemaCatchSignalEvent.EntityChangedColumns.Add(\"" + columnName  + "\");");
			}
			// As in the start signal writer, the optional parameter call comes after the column
			// lines and before the return.
			methodBody.Add(catchSignalEvent.Parameters.Count > 0 ?
					string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(schemaCatchSignalEvent);",
							catchSignalEvent.Name) : string.Empty);
			methodBody.Add("return schemaCatchSignalEvent;");
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}IntermediateCatchSignalEvent", catchSignalEvent.Name), "ProcessSchemaIntermediateCatchSignalEvent", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema intermediate catch timer event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="catchTimerEvent">Schema intermediate catch timer event.</param>
		private void WriteSchemaIntermediateCatchTimerEvent(
			Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
			ProcessSchemaIntermediateCatchTimerEvent catchTimerEvent) {

			// The same entity-related names as the catch signal event are excluded, but no column
			// lines are emitted, so the body keeps the fixed five-entry layout.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaIntermediateCatchTimerEvent schemaCatchTimerEvent" +
						" = new ProcessSchemaIntermediateCatchTimerEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(catchTimerEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters", "Entity", "EntityFilters",
						"EntityChangedColumns"),
				"};",
				catchTimerEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(schemaCatchTimerEvent);",
								catchTimerEvent.Name) : string.Empty,
				"return schemaCatchTimerEvent;"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}IntermediateCatchTimerEvent", catchTimerEvent.Name),
					"ProcessSchemaIntermediateCatchTimerEvent", string.Empty, false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema end event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="endEvent">Schema end event.</param>
		private void WriteSchemaEndEvent(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaEndEvent endEvent) {
			// End events exclude ImageList and ImageName as well as Parameters. The parameter call
			// is added only when Parameters is non-empty.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaEndEvent schemaEndEvent = new ProcessSchemaEndEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(endEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters", "ImageList", "ImageName"),
				"};",
				endEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(schemaEndEvent);",
								endEvent.Name) : string.Empty,
				"return schemaEndEvent;"
			};
			// Example: an end event named "Done" becomes the method "CreateDoneEndEvent".
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}EndEvent", endEvent.Name), "ProcessSchemaEndEvent", string.Empty,
					false, string.Empty, methodBody));
		}

		/// <summary>
		/// Writes schema terminate event in <paramref name="protectedMethods"/> list.
		/// </summary>
		/// <param name="protectedMethods">Protected method name list.</param>
		/// <param name="terminateEvent">Schema terminate event.</param>
		private void WriteSchemaTerminateEvent(Collection<CodeGenerator.MethodCollectionItem> protectedMethods,
				ProcessSchemaTerminateEvent terminateEvent) {
			// Same exclusions and layout as the end event writer, with the method suffix
			// "TerminateEvent" and the variable schemaTerminateEvent.
			Collection<string> methodBody = new Collection<string> {
				"ProcessSchemaTerminateEvent schemaTerminateEvent = new ProcessSchemaTerminateEvent(this) {",
				"\t" + GeneratorUtilities.GenerateProperties(terminateEvent, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "ContainerType", "Parameters", "ImageList", "ImageName"),
				"};",
				terminateEvent.Parameters.Count > 0 ?
						string.Format(CultureInfo.InvariantCulture, "Initialize{0}Parameters(schemaTerminateEvent);",
								terminateEvent.Name) : string.Empty,
				"return schemaTerminateEvent;"
			};
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem(string.Format(CultureInfo.InvariantCulture,
					"Create{0}TerminateEvent", terminateEvent.Name), "ProcessSchemaTerminateEvent", string.Empty,
					false, string.Empty, methodBody));
		}

		#endregion

	}

	#endregion

}
