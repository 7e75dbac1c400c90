/*
 * Turns a process schema's object model into C# source text. Each private method appends
 * MethodCollectionItem entries to a shared protectedMethods collection; each entry's body is a
 * list of code lines. The per-element writers emit factories named Create{Name}{Suffix}, where the
 * suffix is the runtime type name after "ProcessSchema". WriteSchemaInitializeMethods emits
 * InitializeProperties, InitializeParameters and InitializeBaseElements, whose statements call
 * those factories by the same naming rule, so both sides must derive names identically. Inherited
 * elements are skipped. Local variables are declared before the statements that link or fill them.
 */
#region Directives

using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Norlelia.Common;
using Norlelia.Core.CodeGeneration;
using Norlelia.Core.CodeGeneration.CodeGenerator;
using Norlelia.Core.Configuration;
using Norlelia.Core.Entities;
using Norlelia.Core.Process.Configuration;
using CultureInfo = System.Globalization.CultureInfo;
using Convert = System.Convert;
using Enum = System.Enum;
using Type = System.Type;

#endregion

namespace Norlelia.Core.Process
{
	#region Class: ProcessSchemaGeneratorNew

	public partial class ProcessSchemaGeneratorNew : SchemaCodeGenerator<ProcessSchema>
	{

		#region Methods: Private

		/// <summary>
		/// Emits Create{Name}EndEvent, which builds a ProcessSchemaEndEvent from the element's
		/// properties, leaving out manager, container type, parameter and image members. Example:
		/// an end event named End1 yields CreateEnd1EndEvent. That is the name
		/// WriteInitializeBaseElementsMethodBody calls for a type whose suffix is EndEvent.
		/// </summary>
		private void WriteSchemaEndEvent(Collection<MethodCollectionItem> protectedMethods,
				ProcessSchemaEndEvent endEvent) {
			Collection<string> methodBodyTemplate = new Collection<string>();
				methodBodyTemplate.Add("ProcessSchemaEndEvent schemaEndEvent = new ProcessSchemaEndEvent(this) {");
				methodBodyTemplate.Add("\t" + GeneratorUtilities.GenerateProperties(endEvent, 4,
						GenerateExtendedTypeValue, "ManagerItem", "Manager", "ContainerType", "Parameters",
						"ImageList", "ImageName"));
				methodBodyTemplate.Add("};");
				// The Initialize{Name}Parameters call uses the same Parameters.Count > 0 test that
				// WrtiteInitializeFlowElementParametersMethodsBody uses to decide whether to
				// generate that method, so the call always has a target. Without parameters, an
				// empty line is added instead.
				methodBodyTemplate.Add((endEvent.Parameters.Count > 0) ?
						string.Format("Initialize{0}Parameters(schemaEndEvent);", endEvent.Name) : string.Empty);
				methodBodyTemplate.Add("return schemaEndEvent;");
			protectedMethods.Add(new MethodCollectionItem(string.Format("Create{0}EndEvent", endEvent.Name),
					"ProcessSchemaEndEvent", string.Empty, false, string.Empty, methodBodyTemplate));
		}

		private void WriteSchemaTerminateEvent(Collection<MethodCollectionItem> protectedMethods,
				ProcessSchemaTerminateEvent terminateEvent) {
			Collection<string> methodBodyTemplate = new Collection<string>();
				methodBodyTemplate.Add("ProcessSchemaTerminateEvent schemaTerminateEvent " +
						"= new ProcessSchemaTerminateEvent(this) {");
				methodBodyTemplate.Add("\t" + GeneratorUtilities.GenerateProperties(terminateEvent, 4,
						GenerateExtendedTypeValue, "ManagerItem", "Manager", "ContainerType", "Parameters",
						"ImageList", "ImageName"));
				methodBodyTemplate.Add("};");
				methodBodyTemplate.Add((terminateEvent.Parameters.Count > 0) ?
						string.Format("Initialize{0}Parameters(schemaTerminateEvent);", terminateEvent.Name) : string.Empty);
				methodBodyTemplate.Add("return schemaTerminateEvent;");
			protectedMethods.Add(new MethodCollectionItem(string.Format("Create{0}TerminateEvent", terminateEvent.Name),
					"ProcessSchemaTerminateEvent", string.Empty, false, string.Empty, methodBodyTemplate));
		}

		/// <summary>
		/// Unlike the event writers, this writer keeps ImageList and ImageName in the property
		/// dump.
		/// </summary>
		private void WriteSchemaDataObject(Collection<MethodCollectionItem> protectedMethods,
				ProcessSchemaDataObject dataObject) {
			Collection<string> methodBodyTemplate = new Collection<string>();
				methodBodyTemplate.Add("ProcessSchemaDataObject schemaDataObject = new ProcessSchemaDataObject(this) {");
				methodBodyTemplate.Add("\t" + GeneratorUtilities.GenerateProperties(dataObject, 4,
					GenerateExtendedTypeValue, "ManagerItem", "Manager", "ContainerType", "Parameters"));
				methodBodyTemplate.Add("};");
				methodBodyTemplate.Add((dataObject.Parameters.Count > 0) ?
						string.Format("Initialize{0}Parameters(schemaDataObject);", dataObject.Name) : string.Empty);
				methodBodyTemplate.Add("return schemaDataObject;");
			protectedMethods.Add(new MethodCollectionItem(string.Format("Create{0}DataObject", dataObject.Name),
					"ProcessSchemaDataObject", string.Empty, false, string.Empty, methodBodyTemplate));
		}

		/// <summary>
		/// Builds the lines of a ProcessActivitiesSelectedResults dictionary initializer, which
		/// WriteSchemaSequenceFlows splices into the flow's object initializer. An empty dictionary
		/// yields no lines, so the generated code does not assign the property.
		/// </summary>
		private IEnumerable<string> GenerateProcessActivitiesSelectedResultsInitializer(
				ProcessSchemaConditionalFlow conditionalFlow) {
			if (conditionalFlow.ProcessActivitiesSelectedResults.Count == 0) {
				return new Collection<string>();
			}
			Collection<string> body = new Collection<string>() {
				"\tProcessActivitiesSelectedResults = new Dictionary<Guid, Collection<Guid>>() {"
			};
			foreach (var uIdDependenceCollection in conditionalFlow.ProcessActivitiesSelectedResults) {
				// Doubled braces are string.Format escapes, so this emits "{<key>, new
				// Collection<Guid>() {", opening both the entry and its collection. A null or
				// empty value list still yields an entry with an empty collection.
				body.Add(string.Format("\t\t{{{0}, new Collection<Guid>() {{",
					GeneratorUtilities.GenerateValue(uIdDependenceCollection.Key)));
				if ((uIdDependenceCollection.Value != null) && uIdDependenceCollection.Value.Count > 0) {
					foreach (Guid uIdDependence in uIdDependenceCollection.Value) {
						body.Add(string.Format("\t\t\t{0},",
							GeneratorUtilities.GenerateValue(uIdDependence)));
					}
				}
				// This string is not formatted, so both braces stay literal and close the
				// collection and the entry opened above.
				body.Add("\t\t}},");
			}
			body.Add("\t}");
			return body;
		}

		/// <summary>
		/// Emits one factory per own sequence flow. Inherited flows, data associations and
		/// non-sequence flow elements are skipped.
		/// </summary>
		private void WriteSchemaSequenceFlows(ProcessSchema processSchema, Collection<MethodCollectionItem>
				protectedMethods) {
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited || (flowElement is ProcessSchemaDataAssociation)) {
					continue;
				}
				var flow = flowElement as ProcessSchemaSequenceFlow;
				if (flow == null) {
					continue;
				}
				// Writes into the model object itself before it is serialized, so the schema being
				// generated is changed as a side effect.
				flow.ParentSchema = processSchema.ParentSchema;
				string flowName = flow.GetType().Name;
				Collection<string> methodBodyTemplate;
				var conditionalFlow = flow as ProcessSchemaConditionalFlow;
				// A flow is written as a ProcessSchemaConditionalFlow when it is that type or when
				// its FlowType is Conditional. In the second case the factory still declares the
				// runtime type name as its return type. Condition and
				// ProcessActivitiesSelectedResults are kept out of the generic property dump.
				if (conditionalFlow != null || flow.FlowType == ProcessSchemaEditSequenceFlowType.Conditional) {
					methodBodyTemplate = new Collection<string>();
						methodBodyTemplate.Add(string.Format("{0} schemaFlow = new {0}(this)",
								typeof(ProcessSchemaConditionalFlow).Name) + " {");
						// Name is written explicitly and excluded from GenerateProperties. Caption
						// is excluded and not written at all.
						methodBodyTemplate.Add(string.Format("	Name = \"{0}\",", flow.Name));
						// The trailing comma lets the results initializer add one more member.
						// When it adds none, C# accepts a trailing comma before the closing brace.
						methodBodyTemplate.Add("	" + GeneratorUtilities.GenerateProperties(flow, 4,
								GenerateExtendedTypeValue, "PolylinePointPositions", "Position", "ManagerItem",
								"Manager", "Condition", "Name", "Caption", "ProcessActivitiesSelectedResults", "ImageList",
								"ImageName") + ",");
						if (conditionalFlow != null) {
							methodBodyTemplate.AddRange(GenerateProcessActivitiesSelectedResultsInitializer(conditionalFlow));
						}
						methodBodyTemplate.Add("};");
				} else {
					methodBodyTemplate = new Collection<string>();
						// Non-conditional flows construct their runtime type. The FlowType is
						// passed as an enum member expression built from the enum's type name and
						// the value's name.
						methodBodyTemplate.Add(string.Format("{0} schemaFlow = new {0}(this, {1}.{2})",
								flowName, flow.FlowType.GetType().Name, flow.FlowType) + " {");
						methodBodyTemplate.Add(string.Format("	Name = \"{0}\",", flow.Name));
						methodBodyTemplate.Add("	" + GeneratorUtilities.GenerateProperties(flow, 4,
								GenerateExtendedTypeValue, "PolylinePointPositions", "Position", "ManagerItem",
								"Manager", "Name", "Caption", "ImageList", "ImageName"));
						methodBodyTemplate.Add("};");
				}
				// Polyline points are added after construction, one Add statement per point, in
				// collection order.
				foreach (Point point in flow.PolylinePointPositions) {
					methodBodyTemplate.Add(string.Format("schemaFlow.PolylinePointPositions.Add({0});",
							GeneratorUtilities.GenerateValue(point, GenerateExtendedTypeValue)));
				}
				methodBodyTemplate.Add("return schemaFlow;");
				string flowEventName = flow.GetType().Name;
				// Cuts the type name after the first "ProcessSchema". Example: a
				// ProcessSchemaConditionalFlow named Flow1 gets the factory
				// CreateFlow1ConditionalFlow. The sequence-flow loop in
				// WriteSchemaInitializeMethods builds the same name from the runtime type.
				string createMethodName =
						flowEventName.Substring(flowEventName.IndexOf("ProcessSchema", StringComparison.Ordinal) +
							"ProcessSchema".Length);
				protectedMethods.Add(new MethodCollectionItem("Create" + flow.Name + createMethodName,
						flowName, string.Empty, false, string.Empty, methodBodyTemplate));
			}
		}

		/// <summary>
		/// Emits a factory for each own data association. The generated object always gets an empty
		/// LocalizableString caption instead of the model's caption.
		/// </summary>
		private void WriteSchemaDataAssociations(ProcessSchema processSchema, Collection<MethodCollectionItem>
				protectedMethods) {
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited) {
					continue;
				}
				var dataAssociation = flowElement as ProcessSchemaDataAssociation;
				if (dataAssociation == null) {
					continue;
				}
				string dataAssociationName = dataAssociation.GetType().Name;
				Collection<string> methodBodyTemplate;
					methodBodyTemplate = new Collection<string>();
					methodBodyTemplate.Add("var schemaDataAssociation = new " + dataAssociationName + "(this) {");
					methodBodyTemplate.Add(string.Format("	Name = \"{0}\",", dataAssociation.Name));
					methodBodyTemplate.Add("	Caption = new LocalizableString(),");
					methodBodyTemplate.Add("	" + GeneratorUtilities.GenerateProperties(dataAssociation, 4,
							GenerateExtendedTypeValue, "PolylinePointPositions", "Position", "ManagerItem",
							"Manager", "Name", "Caption"));
					methodBodyTemplate.Add("};");
				foreach (Point point in dataAssociation.PolylinePointPositions) {
					methodBodyTemplate.Add(string.Format("schemaDataAssociation.PolylinePointPositions.Add({0});",
							GeneratorUtilities.GenerateValue(point, GenerateExtendedTypeValue)));
				}
				methodBodyTemplate.Add("return schemaDataAssociation;");
				// The suffix here is the fixed text DataAssociation, while
				// WriteInitializeBaseElementsMethodBody derives its suffix from the runtime type.
				// The two names agree when the runtime type is ProcessSchemaDataAssociation.
				protectedMethods.Add(new MethodCollectionItem(string.Format("Create{0}DataAssociation", dataAssociation.Name),
						dataAssociationName, string.Empty, false, string.Empty, methodBodyTemplate));
			}
		}

		/// <summary>
		/// General element factory. The local variable is schema{Name}, and the method name drops
		/// every "ProcessSchema" from the type name. Example: a ProcessSchemaLaneSet named LaneSet1
		/// gives CreateLaneSet1LaneSet, matching the lane-set call emitted in
		/// WriteSchemaInitializeMethods.
		/// </summary>
		private void WriteSchemaContainer(ProcessSchemaBaseElement container, Collection<MethodCollectionItem> protectedMethods) {
			Collection<string> methodBodyTemplate;
				methodBodyTemplate = new Collection<string>();
				methodBodyTemplate.Add(string.Format("{0} schema{1} = new {0}(this) {{", container.GetType().Name, container.Name));
				methodBodyTemplate.Add("	" + GeneratorUtilities.GenerateProperties(container, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "Parameters", "ImageList", "ImageName"));
				methodBodyTemplate.Add("};");
			// Only parameterized elements with at least one parameter call
			// Initialize{Name}Parameters, the same condition under which that method is generated.
			if(container is IParametrizedProcessSchemaElement) {
				var parametrizedProcessStemaElement = container as IParametrizedProcessSchemaElement;
				methodBodyTemplate.Add(parametrizedProcessStemaElement.Parameters.Count > 0
						? string.Format("Initialize{0}Parameters(schema{0});", container.Name) : string.Empty);
			}
			methodBodyTemplate.Add(string.Format("return schema{0};", container.Name));
			protectedMethods.Add(new MethodCollectionItem(
					string.Format("Create{0}{1}", container.Name, container.GetType().Name.Replace("ProcessSchema", string.Empty)),
					container.GetType().Name, string.Empty, false, string.Empty, methodBodyTemplate));
		}

		/// <summary>
		/// Besides the group's own properties, the generated factory fills
		/// CategorizedFlowElementsUIds with one Guid literal per categorized element. An empty
		/// group gets an empty collection.
		/// </summary>
		private void WriteSchemaGroup(ProcessSchemaGroup container, Collection<MethodCollectionItem> protectedMethods) {
			Collection<string> methodBodyTemplate;
				methodBodyTemplate = new Collection<string>();
				methodBodyTemplate.Add(string.Format("{0} schema{1} = new {0}(this) {{", container.GetType().Name, container.Name));
				methodBodyTemplate.Add("	" + GeneratorUtilities.GenerateProperties(container, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager", "Parameters"));
				methodBodyTemplate.Add("};");
				methodBodyTemplate.Add("schema" + container.Name + ".CategorizedFlowElementsUIds = new Collection<Guid>() {");
			foreach (ProcessSchemaBaseElement flowElement in container.CategorizedFlowElements) {
				methodBodyTemplate.Add("	new Guid(\"" + flowElement.UId.ToString() + "\"),");
			}
				methodBodyTemplate.Add("};");
			methodBodyTemplate.Add(string.Format("return schema{0};", container.Name));
			protectedMethods.Add(new MethodCollectionItem(
					string.Format("Create{0}{1}", container.Name, container.GetType().Name.Replace("ProcessSchema", string.Empty)),
					container.GetType().Name, string.Empty, false, string.Empty, methodBodyTemplate));
		}

		/// <summary>
		/// Both the variable and the constructed type come from the suffix. Example: suffix
		/// TextAnnotation gives the variable schemaTextAnnotation, the type
		/// ProcessSchemaTextAnnotation and the factory Create{Name}TextAnnotation.
		/// </summary>
		private void WriteSchemaTextAnnotation(ProcessSchemaBaseElement textAnnotation, Collection<MethodCollectionItem> protectedMethods) {
			string associationTypeName = textAnnotation.GetType().Name;
			associationTypeName = associationTypeName.Substring(associationTypeName.IndexOf("ProcessSchema",
					StringComparison.Ordinal) + "ProcessSchema".Length);
			Collection<string> methodBodyTemplate;
				methodBodyTemplate = new Collection<string>();
				methodBodyTemplate.Add(string.Format("ProcessSchema{0} schema{0} = new ProcessSchema{0}(this) {{",
						associationTypeName));
				methodBodyTemplate.Add("	" + GeneratorUtilities.GenerateProperties(textAnnotation, 4, GenerateExtendedTypeValue,
						"ManagerItem", "Manager"));
				methodBodyTemplate.Add("};");
				methodBodyTemplate.Add(string.Format("return schema{0};", associationTypeName));
			protectedMethods.Add(new MethodCollectionItem(
					string.Format("Create{0}{1}", textAnnotation.Name, associationTypeName),
					string.Format("ProcessSchema{0}", associationTypeName), string.Empty, false, string.Empty,
					methodBodyTemplate));
		}

		/// <summary>
		/// Same pattern as WriteSchemaTextAnnotation, but Name is written explicitly. SourceRef,
		/// TargetRef, polyline points, Position and Caption are left out of the generated
		/// initializer.
		/// </summary>
		private void WriteSchemaAssociation(ProcessSchemaBaseElement association, Collection<MethodCollectionItem> protectedMethods) {
			string associationTypeName = association.GetType().Name;
			associationTypeName = associationTypeName.Substring(associationTypeName.IndexOf("ProcessSchema",
					StringComparison.Ordinal) + "ProcessSchema".Length);
			Collection<string> methodBodyTemplate;
				methodBodyTemplate = new Collection<string>();
				methodBodyTemplate.Add(string.Format("ProcessSchema{0} schema{0} = new ProcessSchema{0}(this) {{",
						associationTypeName));
				methodBodyTemplate.Add(string.Format("	Name = \"{0}\",", association.Name));
				methodBodyTemplate.Add("	" + GeneratorUtilities.GenerateProperties(association, 4,
												GenerateExtendedTypeValue, "ManagerItem", "Manager",
												"SourceRef", "TargetRef", "PolylinePointPositions", "Position",
												"Name", "Caption"));
				methodBodyTemplate.Add("};");
				methodBodyTemplate.Add(string.Format("return schema{0};", associationTypeName));
			protectedMethods.Add(new MethodCollectionItem(
					string.Format("Create{0}{1}", association.Name, associationTypeName),
					string.Format("ProcessSchema{0}", associationTypeName), string.Empty, false, string.Empty,
					methodBodyTemplate));
		}

		/// <summary>
		/// Emits Create{Name}Parameter for one parameter or execution context. The body is the
		/// given constructor line, the properties, a DataValueType lookup by name, and SourceValue
		/// when it is set.
		/// </summary>
		private void WriteSchemaParameterCreateMethod(ProcessSchema processSchema, ProcessSchemaParameter parameter,
				Collection<string> initializeParametersBody, string[] excludingPropertyNames, string
				initializeParameterMethodBodyPattern, string constructorBody, Collection<MethodCollectionItem>
				protectedMethods) {
			bool isInherited = parameter.IsInherited;
			// An inherited parameter gets a factory only when an ancestor parameter with the same
			// UId exists and is not Equal to it. Otherwise nothing is written.
			if (parameter.IsInherited) {
				ProcessSchemaParameter inheritanceSchemaParameter = FindInheritanceSchemaParameter(processSchema, parameter.UId);
				if (inheritanceSchemaParameter == null) {
					return;
				}
				if (parameter.Equals(inheritanceSchemaParameter)) {
					return;
				}
			} else {
				// Only own parameters get an Add line in the shared InitializeParameters body. The
				// pattern supplies Parameters or ExecutionContexts.
				initializeParametersBody.Add(string.Format(initializeParameterMethodBodyPattern, parameter.Name));
			}
			Collection<string> body = new Collection<string> {
				constructorBody,
				GeneratorUtilities.GenerateProperties(parameter, 4, GenerateExtendedTypeValue, excludingPropertyNames)
			};
			// GenerateProperties returns a single element; appending the comma lets the
			// DataValueType member follow.
			body[body.Count - 1] = body[body.Count - 1] + ",";
			body.Add(string.Format("	DataValueType = DataValueTypeManager.GetInstanceByName(\"{0}\"),",
					parameter.DataValueType.Name));
			ProcessSchemaParameterValue schemaParameterValue = parameter.SourceValue;
			// A value whose source is Default is not written.
			if (schemaParameterValue.Source != ProcessSchemaParameterValueSource.Default) {
				body.Add(string.Format("	SourceValue = {0},", GeneratorUtilities.GenerateValue(schemaParameterValue,
						null, schemaParameterValue.GetType(), 4)));
			}
			body.Add("};");
			// The isInherited flag is passed to the method item. The declared return type is
			// ProcessSchemaParameter even when the constructor line builds an
			// ExecutionContextItem.
			protectedMethods.Add(new MethodCollectionItem(string.Format("Create{0}Parameter", parameter.Name), isInherited,
					"ProcessSchemaParameter", string.Empty, false, string.Empty, body));
		}

		/// <summary>
		/// Leaves {0} for the parameter name. Example: false with a parameter Amount ends up as
		/// "Parameters.Add(CreateAmountParameter());".
		/// </summary>
		private string GetInitializeParameterMethodBodyPattern(bool isExecutionContexts) {
			return (isExecutionContexts ? "ExecutionContexts" : "Parameters") + ".Add(Create{0}Parameter());";
		}

		private string GetInitializeParameterConstructorBodyPattern(bool isExecutionContexts) {
			string type = isExecutionContexts ? "ExecutionContextItem" : "ProcessSchemaParameter";
			return "return new " + type + "(this) {";
		}

		/// <summary>
		/// Parameters are written before execution contexts, with one exclusion list and one shared
		/// InitializeParameters body. Both kinds produce Create{Name}Parameter factories, so their
		/// names share one set.
		/// </summary>
		private void WriteSchemaParametersCreateMethods(ProcessSchema processSchema, Collection<MethodCollectionItem> protectedMethods) {
			Collection<string> initializeParametersBody = new Collection<string>();
			string[] excludingPropertyNames = {
				"DataValueType", "Manager", "Caption", "Position", "ContainerItemIndex", "ManagerItemUId",
				"SourceValue"
			};
			string initializeParameterMethodBodyPattern = GetInitializeParameterMethodBodyPattern(false);
			string constructorBody = GetInitializeParameterConstructorBodyPattern(false);
			foreach (ProcessSchemaParameter parameter in processSchema.Parameters) {
				WriteSchemaParameterCreateMethod(processSchema, parameter, initializeParametersBody, excludingPropertyNames,
						initializeParameterMethodBodyPattern, constructorBody, protectedMethods);
			}
			initializeParameterMethodBodyPattern = GetInitializeParameterMethodBodyPattern(true);
			constructorBody = GetInitializeParameterConstructorBodyPattern(true);
			foreach (ProcessSchemaParameter executionContexts in processSchema.ExecutionContexts) {
				WriteSchemaParameterCreateMethod(processSchema, executionContexts, initializeParametersBody, excludingPropertyNames,
						initializeParameterMethodBodyPattern, constructorBody, protectedMethods);
			}
			protectedMethods.Add(new MethodCollectionItem("InitializeParameters", true, string.Empty,
					true, string.Empty, initializeParametersBody));
		}

		/// <summary>
		/// Emits, in order, InitializeProperties, the parameter factories with
		/// InitializeParameters, InitializeBaseElements, and then the localizable-string methods.
		/// InitializeBaseElements only calls factories that the per-element writers emit under
		/// matching names.
		/// </summary>
		private void WriteSchemaInitializeMethods(SchemaCodeGeneratorResource<ProcessSchema> resource,
				ProcessSchema processSchema, Collection<MethodCollectionItem> protectedMethods) {
			int maxLoopCount = UserConnection.IProcessEngine.MaxLoopCount;
			// MaxLoopCount is written only when it differs from the engine's value. When it
			// differs, null takes its place in the exclusion list.
			bool isMaxLoopCountChanged = (processSchema.MaxLoopCount != maxLoopCount);
			// Method bodies become byte-array literals assigned to ZipMethodsBody and
			// ZipCompiledMethodsBody below. The plain body properties are excluded from the
			// property dump.
			string methodsBodyByteArrayString = GeneratorUtilities.GetByteArrayStringForCodeGeneration(processSchema.MethodsBody);
			string compiledMethodsBodyByteArrayString =
					GeneratorUtilities.GetByteArrayStringForCodeGeneration(processSchema.CompiledMethodsBody);
			Collection<string> methodBodyTemplate = new Collection<string>();
			methodBodyTemplate.Add(string.Format("Name = \"{0}\";", resource.Name));
			methodBodyTemplate.Add(GeneratorUtilities.GenerateProperties(processSchema, 3, ";",
					GenerateExtendedTypeValue, "Name", "Caption", "Parameters", "ExecutionContexts",
					"Mappings", "ResultParameter", "Methods", "LaneSets", "LocalizableStrings",
					"Usings", "Enabled", "IsDelivered", "IsSealed", (!isMaxLoopCountChanged ? "MaxLoopCount" : null),
					"MethodsBody", "CompiledMethodsBody", "ZipMethodsBody", "ZipCompiledMethodsBody"));
			// The separator passed to GenerateProperties does not end the last statement, so its
			// terminator is appended here.
			methodBodyTemplate[methodBodyTemplate.Count - 1] = methodBodyTemplate[methodBodyTemplate.Count - 1] + ";";
			methodBodyTemplate.Add("ZipMethodsBody = " + methodsBodyByteArrayString + ";");
			methodBodyTemplate.Add("ZipCompiledMethodsBody = " + compiledMethodsBodyByteArrayString + ";");
			// RealUId, Version and PackageUId are read from resource.Item and are skipped by the
			// embedded-process generator.
			if (!IsEmbeddedProcessSchemaGenerator) {
				ProcessSchema schema = resource.Item;
				methodBodyTemplate.Add(string.Format("RealUId = {0};", GeneratorUtilities.GenerateValue(schema.RealUId)));
				methodBodyTemplate.Add(string.Format("Version = {0};", GeneratorUtilities.GenerateValue(schema.Version)));
				methodBodyTemplate.Add(string.Format("PackageUId = {0};", GeneratorUtilities.GenerateValue(schema.PackageUId)));
			}
			MethodCollectionItem initializePropertiesMethod = new MethodCollectionItem("InitializeProperties", true,
					string.Empty, true, string.Empty, methodBodyTemplate);
			protectedMethods.Add(initializePropertiesMethod);
			WriteSchemaParametersCreateMethods(processSchema, protectedMethods);
			Collection<string> initializeBaseElementsBody = new Collection<string>();
			// Declares schema{Name} for each own lane set and its lanes. Example: lane set LS1
			// with lane L1 gives "ProcessSchemaLaneSet schemaLS1 = CreateLS1LaneSet();", then L1's
			// declaration, then "schemaLS1.Lanes.Add(schemaL1);".
			foreach (ProcessSchemaLaneSet laneSet in processSchema.LaneSets) {
				if (laneSet.IsInherited) {
					continue;
				}
				string containerType = laneSet.GetType().Name;
				containerType = containerType.Substring(containerType.IndexOf("ProcessSchema", StringComparison.Ordinal) +
						"ProcessSchema".Length);
				initializeBaseElementsBody.Add(string.Format("ProcessSchemaLaneSet schema{0} = Create{0}{1}();",
						laneSet.Name, containerType));
				initializeBaseElementsBody.Add(string.Format("LaneSets.Add(schema{0});", laneSet.Name));
				foreach (ProcessSchemaLane lane in laneSet.Lanes) {
					containerType = lane.GetType().Name;
					containerType = containerType.Substring(containerType.IndexOf("ProcessSchema",
							StringComparison.Ordinal) + "ProcessSchema".Length);
					initializeBaseElementsBody.Add(string.Format("ProcessSchemaLane schema{0} = Create{0}{1}();",
							lane.Name, containerType));
					initializeBaseElementsBody.Add(string.Format("schema{0}.Lanes.Add(schema{1});", laneSet.Name, lane.Name));
				}
			}
			// Containers are declared before other nodes because
			// WriteInitializeBaseElementsMethodBody adds a contained node through its container's
			// local variable, which must already exist. Both passes also generate each node's
			// parameter initializer.
			foreach (ProcessSchemaFlowElement flowNodeRef in processSchema.GetFlowElements()) {
				if (flowNodeRef.IsInherited || (flowNodeRef is ProcessSchemaSequenceFlow) || !(flowNodeRef is IProcessSchemaFlowElementsContainer)) {
					continue;
				}
				WrtiteInitializeFlowElementParametersMethodsBody(protectedMethods, flowNodeRef);
				WriteInitializeBaseElementsMethodBody(processSchema, flowNodeRef, "ProcessSchema", initializeBaseElementsBody);
			}
			foreach (ProcessSchemaFlowElement flowNodeRef in processSchema.GetFlowElements()) {
				if (flowNodeRef.IsInherited || (flowNodeRef is ProcessSchemaSequenceFlow) || (flowNodeRef is IProcessSchemaFlowElementsContainer)) {
					continue;
				}
				WrtiteInitializeFlowElementParametersMethodsBody(protectedMethods, flowNodeRef);
				WriteInitializeBaseElementsMethodBody(processSchema, flowNodeRef, "ProcessSchema", initializeBaseElementsBody);
			}
			foreach (ProcessSchemaArtifact artifact in processSchema.Artifacts) {
				if (artifact.IsInherited || (artifact is ProcessSchemaAssociation)) {
					continue;
				}
				string containerType = artifact.GetType().Name;
				containerType = containerType.Substring(containerType.IndexOf("ProcessSchema", StringComparison.Ordinal) +
						"ProcessSchema".Length);
				initializeBaseElementsBody.Add(string.Format("Artifacts.Add(Create{0}{1}());", artifact.Name, containerType));
			}
			// Parent links come after every lane variable is declared, since a parent lane may
			// belong to a lane set that is declared later.
			foreach (ProcessSchemaLaneSet laneSet in processSchema.LaneSets) {
				if (laneSet.IsInherited || (laneSet.ParentLane == null)) {
					continue;
				}
				initializeBaseElementsBody.Add(string.Format("schema{0}.ParentLane = schema{1};",
						laneSet.Name, laneSet.ParentLane.Name));
			}
			// Child lane-set links likewise need both variables, so they follow all the
			// declarations.
			foreach (ProcessSchemaLaneSet laneSet in processSchema.LaneSets) {
				if (laneSet.IsInherited) {
					continue;
				}
				foreach (ProcessSchemaLane lane in laneSet.Lanes) {
					if (lane.ChildLaneSet == null) {
						continue;
					}
					initializeBaseElementsBody.Add(string.Format("schema{0}.ChildLaneSet = schema{1};",
							lane.Name, lane.ChildLaneSet.Name));
				}
			}
			// Sequence flows are added after all nodes, through the factories written by
			// WriteSchemaSequenceFlows.
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited || !(flowElement is ProcessSchemaSequenceFlow)) {
					continue;
				}
				string containerType = flowElement.GetType().Name;
				containerType = containerType.Substring(containerType.IndexOf("ProcessSchema", StringComparison.Ordinal) +
						"ProcessSchema".Length);
				initializeBaseElementsBody.Add(string.Format("FlowElements.Add(Create{0}{1}());", flowElement.Name, containerType));
			}
			foreach (ProcessSchemaArtifact artifact in processSchema.Artifacts) {
				if (artifact.IsInherited || !(artifact is ProcessSchemaAssociation)) {
					continue;
				}
				string containerType = artifact.GetType().Name;
				containerType = containerType.Substring(containerType.IndexOf("ProcessSchema", StringComparison.Ordinal) +
						"ProcessSchema".Length);
				initializeBaseElementsBody.Add(string.Format("Artifacts.Add(Create{0}{1}());", artifact.Name, containerType));
			}
			protectedMethods.Add(new MethodCollectionItem("InitializeBaseElements", true, string.Empty,
					true, string.Empty, initializeBaseElementsBody));
			AddInitializeSchemaLocalizableStringsMethods(processSchema, protectedMethods);
		}

		/// <summary>
		/// Declares a local named after the node's lowercased Name and adds it to its container.
		/// Example: End1 inside container Sub1 gives "ProcessSchemaEndEvent end1 =
		/// CreateEnd1EndEvent();" and "sub1.FlowElements.Add(end1);". With no container, or the
		/// schema as container, it adds to the schema's own FlowElements.
		/// </summary>
		private void WriteInitializeBaseElementsMethodBody(ProcessSchema processSchema, ProcessSchemaFlowElement flowNodeRef,
				string prefix, Collection<string> initializeBaseElementsBody) {
			string containerType = flowNodeRef.GetType().Name;
			containerType = containerType.Substring(containerType.IndexOf(prefix, StringComparison.Ordinal) + prefix.Length);
			string containerName = string.Empty;
			if ((flowNodeRef.Container != null) && !(flowNodeRef.Container is ProcessSchema)) {
				ProcessSchemaBaseElement element = processSchema.GetBaseElementByUId(flowNodeRef.Container.UId);
				containerName = flowNodeRef.Container.Name.ToLower() + ".";
				// Inherited containers are skipped when locals are declared. The generated code
				// therefore fetches the container by UId and casts it to its runtime type.
				if (element.IsInherited) {
					containerName = string.Format("(({0})GetBaseElementByUId({1})).", element.GetType().Name,
						GeneratorUtilities.GenerateValue(element.UId));
				}
			}
			initializeBaseElementsBody.Add(string.Format("{0} {1} = Create{2}{3}();", flowNodeRef.GetType().Name,
					flowNodeRef.Name.ToLower(), flowNodeRef.Name, containerType));
			initializeBaseElementsBody.Add(string.Format(containerName + "FlowElements.Add({0});", flowNodeRef.Name.ToLower()));
		}

		/// <summary>
		/// Generates Initialize{Name}Parameters(IParametrizedProcessSchemaElement
		/// parametrizedElement) only for nodes with at least one parameter. Each parameter is built
		/// as a local, given a SourceValue, and appended to parametrizedElement.Parameters in
		/// collection order.
		/// </summary>
		private void WrtiteInitializeFlowElementParametersMethodsBody(Collection<MethodCollectionItem> protectedMethods,
				ProcessSchemaFlowElement flowNodeRef) {
			var parametrizedFlowElement = flowNodeRef as IParametrizedProcessSchemaElement;
			if (parametrizedFlowElement == null) {
				return;
			}
			ProcessSchemaParameterCollection parameters = parametrizedFlowElement.Parameters;
			if (parameters.Count == 0) {
				return;
			}
			Collection<string> initializeParametersBody = new Collection<string>();
			foreach (ProcessSchemaParameter parameter in parameters) {
				ProcessSchemaParameterValue schemaParameterValue = parameter.SourceValue;
				string parameterName = StringUtilities.ToLowerCamelCase(parameter.Name) + "Parameter";
				initializeParametersBody.Add(string.Format("var {0} = new ProcessSchemaParameter(this) {{", parameterName));
				// ReferenceSchemaUId is written only when it is a non-empty Guid.
				if (GuidUtilities.IsNotEmpty(parameter.ReferenceSchemaUId)) {
					initializeParametersBody.Add(string.Format("	ReferenceSchemaUId = {0},",
							GeneratorUtilities.GenerateValue(parameter.ReferenceSchemaUId)));
				}
				initializeParametersBody.Add("	" + GeneratorUtilities.GenerateProperties(parameter, 4, GenerateExtendedTypeValue,
					"DataValueType", "Manager", "Caption", "Position", "ContainerItemIndex", "ManagerItemUId",
					"SourceValue"));
				// The comma lets DataValueType follow. As the last member, DataValueType itself
				// has no comma.
				initializeParametersBody[initializeParametersBody.Count - 1] += ",";
				initializeParametersBody.Add(string.Format("	DataValueType = DataValueTypeManager.GetInstanceByName(\"{0}\")",
						parameter.DataValueType.Name));
				initializeParametersBody.Add("};");
				// SourceValue is assigned in a separate statement because its constructor takes
				// the parameter local, which exists only after the initializer above completes.
				initializeParametersBody.Add(string.Format("{0}.SourceValue = new ProcessSchemaParameterValue({0}) {{", parameterName));
				initializeParametersBody.Add(string.Format("	Source = ProcessSchemaParameterValueSource.{0},", schemaParameterValue.Source));
				Guid parameterDataValueTypeUId = parameter.DataValueTypeUId;
				string schemaParameterValueValue = schemaParameterValue.Value;
				// For these three data value types, the value is written as a byte-array literal.
				// The generated code turns it back into text with Compressor.UnZip and UTF-8
				// decoding; other types use GenerateValue directly.
				if ((parameterDataValueTypeUId == DataValueType.MetaDataTextDataValueTypeUId) ||
						(parameterDataValueTypeUId == DataValueType.LocalizableParameterValuesListDataValueTypeUId) ||
						(parameterDataValueTypeUId == DataValueType.EntityColumnMappingCollectionDataValueTypeUId)) {
					string schemaParameterValueValueAsArrayString =
							GeneratorUtilities.GetByteArrayStringForCodeGeneration(schemaParameterValueValue);
					initializeParametersBody.Add(string.Format("	Value = Encoding.UTF8.GetString(Compressor.UnZip({0})),",
							schemaParameterValueValueAsArrayString));
				} else {
					initializeParametersBody.Add(string.Format("	Value = {0},", GeneratorUtilities.GenerateValue(schemaParameterValueValue)));
				}
				initializeParametersBody.Add(string.Format("	MetaPath = {0},",
						GeneratorUtilities.GenerateValue(schemaParameterValue.MetaPath)));
				initializeParametersBody.Add(string.Format("	ModifiedInSchemaUId = {0}",
						GeneratorUtilities.GenerateValue(schemaParameterValue.ModifiedInSchemaUId)));
				initializeParametersBody.Add("};");
				initializeParametersBody.Add(string.Format("parametrizedElement.Parameters.Add({0});", parameterName));
			}
			MethodCollectionItem initializeParametersMethod = new MethodCollectionItem(
					string.Format("Initialize{0}Parameters", flowNodeRef.Name), false,
					"IParametrizedProcessSchemaElement parametrizedElement", false, string.Empty,
					initializeParametersBody);
			protectedMethods.Add(initializeParametersMethod);
		}

		#endregion

	}

	#endregion

}
