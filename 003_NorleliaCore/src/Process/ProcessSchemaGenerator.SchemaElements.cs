/*
 * Builds the C# source text of a generated process schema class. Each private method turns one
 * part of a ProcessSchema into lines of code and wraps them in a MethodCollectionItem, which it
 * appends to the shared protectedMethods collection; these parts are data objects, sequence and
 * conditional flows, data associations, parameters, containers, groups, text annotations,
 * associations and lanes. The element writers emit factories named Create{Name}{Suffix}, where
 * Suffix is the runtime type name after "ProcessSchema". WriteSchemaInitializeMethods emits
 * InitializeProperties, InitializeParameters and InitializeBaseElements, whose lines call those
 * factories by the same derived names, so both sides must build names the same way. Inherited
 * elements are skipped in the loops here, so code is produced for elements declared on this schema
 * itself.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Xml.Serialization;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process.Configuration;

	#region Class: ProcessSchemaGenerator

	public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema>
	{
		#region Methods: Private

		/// <summary>
		/// Emits a Create{Name}DataObject factory whose body builds a ProcessSchemaDataObject with
		/// an object initializer. Parameters are left out of the initializer and filled by a
		/// separate Initialize{Name}Parameters call, so that method must also exist in the
		/// generated class whenever the data object has parameters.
		/// </summary>
		private void WriteSchemaDataObject(Collection<MethodCollectionItem> protectedMethods,
				ProcessSchemaDataObject dataObject) {
			var body = new Collection<string>();
			body.Add("ProcessSchemaDataObject schemaDataObject = new ProcessSchemaDataObject(this) {");
			body.Add("\t" + GeneratorUtilities.GenerateProperties(
				dataObject, 4, GenerateExtendedTypeValue,
				"ManagerItem", "Manager", "ContainerType", "Parameters"));
			body.Add("};");
			// With no parameters an empty line is added instead of the call, so the body always
			// has the same number of lines before the return.
			body.Add(dataObject.Parameters.Count > 0
					? $"Initialize{dataObject.Name}Parameters(schemaDataObject);"
					: string.Empty);
			body.Add("return schemaDataObject;");
			protectedMethods.Add(new MethodCollectionItem($"Create{dataObject.Name}DataObject",
				"ProcessSchemaDataObject", string.Empty, false, string.Empty, body));
		}

		/// <summary>
		/// Returns the initializer lines for the ProcessActivitiesSelectedResults dictionary of a
		/// conditional flow, or an empty collection when there are no selected results, so the
		/// caller leaves the member out of the initializer. For one activity key with two result
		/// Guids, the output is the dictionary header, one "{key, new Collection&lt;Guid&gt;() {"
		/// line, two Guid lines and a closing line.
		/// </summary>
		private IEnumerable<string> GenerateProcessActivitiesSelectedResultsInitializer(
				ProcessSchemaConditionalFlow conditionalFlow) {
			if (conditionalFlow.ProcessActivitiesSelectedResults.Count == 0) {
				return new Collection<string>();
			}
			var body = new Collection<string> {
				"\tProcessActivitiesSelectedResults = new Dictionary<Guid, Collection<Guid>>() {"
			};
			foreach (var pair in conditionalFlow.ProcessActivitiesSelectedResults) {
				// In this interpolated string "{{" produces a single brace, so the line opens both
				// the dictionary entry and its Collection<Guid> initializer.
				body.Add($"\t\t{{{GeneratorUtilities.GenerateValue(pair.Key)}, new Collection<Guid>() {{");
				// A null or empty result list still produces an entry, with an empty collection.
				if (pair.Value != null && pair.Value.Count > 0) {
					foreach (var value in pair.Value) {
						body.Add($"\t\t\t{GeneratorUtilities.GenerateValue(value)},");
					}
				}
				// Not interpolated, so both braces are written literally: one closes the Guid
				// collection and one closes the dictionary entry.
				body.Add("\t\t}},");
			}
			// No trailing comma, because this is the last member before the caller's closing "};".
			body.Add("\t}");
			return body;
		}

		/// <summary>
		/// Emits one factory per own sequence flow. Data associations are excluded here because
		/// WriteSchemaDataAssociations writes them with a different shape.
		/// </summary>
		private void WriteSchemaSequenceFlows(ProcessSchema processSchema,
				Collection<MethodCollectionItem> protectedMethods) {
			foreach (var flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited || (flowElement is ProcessSchemaDataAssociation)) {
					continue;
				}
				var sequenceFlow = flowElement as ProcessSchemaSequenceFlow;
				if (sequenceFlow == null) {
					continue;
				}
				// This changes the source model: the flow object's ParentSchema is overwritten
				// with the schema's ParentSchema before its properties are generated.
				sequenceFlow.ParentSchema = processSchema.ParentSchema;
				string flowSchemaGenericType = sequenceFlow.GetType().Name;
				Collection<string> body;
				var conditionalFlow = sequenceFlow as ProcessSchemaConditionalFlow;
				// A flow takes the conditional shape either when it is a
				// ProcessSchemaConditionalFlow instance or when a plain sequence flow has FlowType
				// Conditional. In both cases the generated code constructs a
				// ProcessSchemaConditionalFlow.
				if ((conditionalFlow != null) || (sequenceFlow.FlowType ==
						ProcessSchemaEditSequenceFlowType.Conditional)) {
					// The property line ends with a comma so the selected-results member can
					// follow it. Condition and ProcessActivitiesSelectedResults are excluded from
					// the generic property dump.
					body = new Collection<string> {
						$"{typeof(ProcessSchemaConditionalFlow).Name} schemaFlow = " +
							$"new {typeof(ProcessSchemaConditionalFlow).Name}(this) {{",
						$"\tName = \"{sequenceFlow.Name}\",",
						"\t" + GeneratorUtilities.GenerateProperties(sequenceFlow, 4,
							GenerateExtendedTypeValue, "PolylinePointPositions", "Position", "ManagerItem",
							"Manager", "Condition", "Name", "Caption", "ProcessActivitiesSelectedResults",
							"ImageList", "ImageName") + ",",
					};
					if (conditionalFlow != null) {
						body.AddRange(GenerateProcessActivitiesSelectedResultsInitializer(conditionalFlow));
					}
					body.Add("};");
				} else {
					// For other flows the flow type is passed to the constructor as
					// "EnumTypeName.Value", taken from the enum's runtime type name and its
					// ToString value.
					body = new Collection<string> {
						$"{flowSchemaGenericType} schemaFlow = " +
							$"new {flowSchemaGenericType}(this, {sequenceFlow.FlowType.GetType().Name}." +
								$"{sequenceFlow.FlowType}) {{",
						$"\tName = \"{sequenceFlow.Name}\",",
						"\t" + GeneratorUtilities.GenerateProperties(sequenceFlow, 4,
							GenerateExtendedTypeValue, "PolylinePointPositions", "Position", "ManagerItem",
							"Manager", "Name", "Caption", "ImageList", "ImageName")
					};
					body.Add("};");
				}
				// Bend points cannot go in the object initializer as a collection value, so each
				// one is added by its own Add call after the object is built.
				foreach (Point position in sequenceFlow.PolylinePointPositions) {
					body.Add("schemaFlow.PolylinePointPositions.Add(" +
						GeneratorUtilities.GenerateValue(position, GenerateExtendedTypeValue) + ");");
				}
				body.Add("return schemaFlow;");
				// The factory name is "Create" + flow name + type suffix. For example, a
				// ProcessSchemaConditionalFlow named Flow1 gives CreateFlow1ConditionalFlow, the
				// same name InitializeBaseElements later calls.
				string methodName = sequenceFlow.GetType().Name;
				methodName = methodName.Substring(methodName.IndexOf("ProcessSchema",
					StringComparison.Ordinal) + "ProcessSchema".Length);
				protectedMethods.Add(new MethodCollectionItem("Create" + sequenceFlow.Name + methodName,
					flowSchemaGenericType, string.Empty, false, string.Empty, body));
			}
		}

		/// <summary>
		/// Emits a Create{Name}DataAssociation factory for each own data association. Caption is
		/// excluded from the property dump and always initialized to a new empty LocalizableString.
		/// </summary>
		private void WriteSchemaDataAssociations(ProcessSchema processSchema,
				Collection<MethodCollectionItem> protectedMethods) {
			foreach (ProcessSchemaFlowElement flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited) {
					continue;
				}
				var dataAssoc = flowElement as ProcessSchemaDataAssociation;
				if (dataAssoc == null) {
					continue;
				}
				string schemaTypeName = dataAssoc.GetType().Name;
				var body = new Collection<string> {
					"var schemaDataAssociation = new " + schemaTypeName + "(this) {",
					$"\tName = \"{dataAssoc.Name}\",",
					"\tCaption = new LocalizableString(),",
					"\t" + GeneratorUtilities.GenerateProperties(dataAssoc, 4,
							GenerateExtendedTypeValue, "PolylinePointPositions", "Position", "ManagerItem",
							"Manager", "Name", "Caption"),
					"};"
				};
				foreach (var position in dataAssoc.PolylinePointPositions) {
					body.Add("schemaDataAssociation.PolylinePointPositions.Add(" +
						GeneratorUtilities.GenerateValue(position, GenerateExtendedTypeValue) + ");");
				}
				body.Add("return schemaDataAssociation;");
				protectedMethods.Add(new MethodCollectionItem(
						$"Create{dataAssoc.Name}DataAssociation", schemaTypeName, string.Empty,
						false, string.Empty, body));
			}
		}

		/// <summary>
		/// Emits a factory for a single element and returns its name so the caller can emit a call
		/// to it. A non-empty parameterName replaces the element's own name in the factory name
		/// only.
		/// </summary>
		private string WriteSchemaParameter(ProcessSchemaBaseElement parameter,
				Collection<MethodCollectionItem> protectedMethods, string parameterName = "") {
			if (string.IsNullOrEmpty(parameterName)) {
				parameterName = parameter.Name;
			}
			// The suffix is computed once and used for the local variable, the constructed type
			// and the return type. For example, ProcessSchemaParameter named Amount gives local
			// schemaParameter and factory CreateAmountParameter.
			var schemaTypeName = parameter.GetType().Name;
			schemaTypeName = schemaTypeName
					.Substring(schemaTypeName.IndexOf("ProcessSchema", StringComparison.Ordinal)
					+ "ProcessSchema".Length);
			var body = new Collection<string> {
				$"ProcessSchema{schemaTypeName} schema{schemaTypeName} " +
					$"= new ProcessSchema{schemaTypeName}(this) {{",
				"\t" + GeneratorUtilities.GenerateProperties(parameter, 4, GenerateExtendedTypeValue,
					"ManagerItem", "Manager", "DataValueType"),
				"};",
				$"return schema{schemaTypeName};"
			};
			var newMethodName = $"Create{parameterName}{schemaTypeName}";
			protectedMethods.Add(new MethodCollectionItem(newMethodName, $"ProcessSchema{schemaTypeName}",
				string.Empty, false, string.Empty, body));
			return newMethodName;
		}

		/// <summary>
		/// Emits a factory for a container element, with a local named schema{Name}. Parameters are
		/// excluded from the initializer and filled instead by the Initialize{Name}Parameters
		/// method that WriteSchemaInitializeMethods generates for parametrized flow elements.
		/// </summary>
		private void WriteSchemaContainer(ProcessSchemaBaseElement container,
				Collection<MethodCollectionItem> protectedMethods) {
			var body = new Collection<string> {
				$"{container.GetType().Name} schema{container.Name} = new {container.GetType().Name}(this) {{",
				"\t" + GeneratorUtilities.GenerateProperties(container, 4, GenerateExtendedTypeValue,
					"ManagerItem", "Manager", "Parameters", "ImageList", "ImageName", "ParentSchema"),
				"};"
			};
			var parameterizedContainer = container as IParametrizedProcessSchemaElement;
			if (parameterizedContainer != null) {
				// The call is written only when parameters exist, because
				// WriteSchemaInitializeMethods emits Initialize{Name}Parameters only for elements
				// with at least one parameter.
				body.Add(parameterizedContainer.Parameters.Count > 0
					? $"Initialize{container.Name}Parameters(schema{container.Name});"
					: string.Empty);
			}
			body.Add($"return schema{container.Name};");
			// Replace removes every "ProcessSchema" in the type name, while other writers take the
			// text after the first occurrence. For names that begin with "ProcessSchema" and
			// contain it once, both give the same suffix.
			protectedMethods.Add(new MethodCollectionItem(
				$"Create{container.Name}{container.GetType().Name.Replace("ProcessSchema", string.Empty)}",
				container.GetType().Name, string.Empty, false, string.Empty, body));
		}

		/// <summary>
		/// Emits a group factory that records its member elements by UId rather than by object
		/// reference. An empty CategorizedFlowElements yields an empty Guid collection initializer.
		/// </summary>
		private void WriteSchemaGroup(ProcessSchemaGroup container,
				Collection<MethodCollectionItem> protectedMethods) {
			var body = new Collection<string> {
				$"{container.GetType().Name} schema{container.Name} = new {container.GetType().Name}(this) {{",
				"\t" + GeneratorUtilities.GenerateProperties(container, 4, GenerateExtendedTypeValue,
					"ManagerItem", "Manager", "Parameters"),
				"};",
				"schema" + container.Name + ".CategorizedFlowElementsUIds = new Collection<Guid>() {"
			};
			foreach (ProcessSchemaBaseElement categorizedElement in container.CategorizedFlowElements) {
				// Each UId is written as a Guid string literal, so the generated group refers to
				// elements by identifier only.
				body.Add("\tnew Guid(\"" + categorizedElement.UId + "\"),");
			}
			body.Add("};");
			body.Add($"return schema{container.Name};");
			protectedMethods.Add(new MethodCollectionItem(
				$"Create{container.Name}{container.GetType().Name.Replace("ProcessSchema", string.Empty)}",
				container.GetType().Name, string.Empty, false, string.Empty, body));
		}

		/// <summary>
		/// Emits a text annotation factory. Only ManagerItem and Manager are excluded, so every
		/// other generated property, including Name, comes from the property dump.
		/// </summary>
		private void WriteSchemaTextAnnotation(ProcessSchemaBaseElement textAnnotation,
				Collection<MethodCollectionItem> protectedMethods) {
			var schemaTypeName = textAnnotation.GetType().Name;
			schemaTypeName = schemaTypeName.Substring(schemaTypeName.IndexOf("ProcessSchema",
				StringComparison.Ordinal) + "ProcessSchema".Length);
			var body = new Collection<string> {
				$"ProcessSchema{schemaTypeName} schema{schemaTypeName} = new ProcessSchema{schemaTypeName}(this) {{",
				"\t" + GeneratorUtilities.GenerateProperties(textAnnotation, 4, GenerateExtendedTypeValue,
					"ManagerItem", "Manager"),
				"};",
				$"return schema{schemaTypeName};"
			};
			protectedMethods.Add(new MethodCollectionItem(
				$"Create{textAnnotation.Name}{schemaTypeName}",
				$"ProcessSchema{schemaTypeName}", string.Empty, false, string.Empty, body));
		}

		/// <summary>
		/// Emits an association factory. SourceRef, TargetRef, bend points and Position are
		/// excluded, so this factory sets no endpoints or geometry. Name is written explicitly
		/// ahead of the remaining properties.
		/// </summary>
		private void WriteSchemaAssociation(ProcessSchemaBaseElement association,
				Collection<MethodCollectionItem> protectedMethods) {
			var schemaTypeName = association.GetType().Name;
			schemaTypeName = schemaTypeName.Substring(schemaTypeName.IndexOf("ProcessSchema",
				StringComparison.Ordinal) + "ProcessSchema".Length);
			var body = new Collection<string> {
				$"ProcessSchema{schemaTypeName} schema{schemaTypeName} = new ProcessSchema{schemaTypeName}(this) {{",
				$"\tName = \"{association.Name}\",",
				"\t" + GeneratorUtilities.GenerateProperties(association, 4, GenerateExtendedTypeValue,
					"ManagerItem", "Manager", "SourceRef", "TargetRef", "PolylinePointPositions", "Position",
					"Name", "Caption"),
				"};",
				$"return schema{schemaTypeName};"
			};
			protectedMethods.Add(new MethodCollectionItem(
				$"Create{association.Name}{schemaTypeName}",
				$"ProcessSchema{schemaTypeName}", string.Empty, false, string.Empty, body));
		}

		/// <summary>
		/// Emits Create{Name}Parameter for one parameter or execution context. For an own parameter
		/// it also appends the matching Add call to the shared InitializeParameters body. An
		/// inherited parameter gets an overriding factory only when it differs from the base
		/// schema's parameter with the same UId. It adds no Add line, because its construction is
		/// left to the inherited factory name. If there is no base match, or the parameter is equal
		/// to it, nothing is emitted.
		/// </summary>
		private void WriteSchemaParameterCreateMethod(ProcessSchema processSchema,
				ProcessSchemaParameter parameter, Collection<string> initializeParametersBody,
				string[] excludingPropertyNames, string initializeParameterMethodBodyPattern,
				string constructorBody, Collection<MethodCollectionItem> protectedMethods) {
			bool isOverridden = parameter.IsInherited;
			if (parameter.IsInherited) {
				var inheritedParameter = FindInheritanceSchemaParameter(processSchema, parameter.UId);
				if (inheritedParameter == null || parameter.Equals(inheritedParameter)) {
					return;
				}
			} else {
				initializeParametersBody.Add(string.Format(
						initializeParameterMethodBodyPattern, parameter.Name));
			}
			var body = new Collection<string> {
				constructorBody,
				GeneratorUtilities.GenerateProperties(parameter, 4, GenerateExtendedTypeValue,
					excludingPropertyNames)
			};
			// Closes the last property line with a comma so the DataValueType and SourceValue
			// members can follow inside the same initializer.
			body[body.Count - 1] += ",";
			// DataValueType is excluded from the dump and rebuilt by name through
			// DataValueTypeManager, so the generated code resolves the type instance at run time.
			body.Add($"\tDataValueType = DataValueTypeManager.GetInstanceByName(" +
				$"\"{parameter.DataValueType.Name}\"),");
			// A source value of None is left out of the initializer and keeps whatever the
			// constructor sets. Every other source is written out in full.
			if (parameter.SourceValue.Source != ProcessSchemaParameterValueSource.None) {
				body.Add("\tSourceValue = " + GeneratorUtilities.GenerateValue(parameter.SourceValue, null,
					parameter.SourceValue.GetType(), 4) + ",");
			}
			body.Add("};");
			// isOverridden is the parameter's IsInherited flag, so the factory is marked as an
			// override exactly for inherited parameters that reached this point.
			protectedMethods.Add(new MethodCollectionItem($"Create{parameter.Name}Parameter",
					isOverridden, "ProcessSchemaParameter", string.Empty, false, string.Empty, body));
		}

		/// <summary>
		/// Returns a format pattern whose {0} is the parameter name. For example, false with
		/// "Amount" gives "Parameters.Add(CreateAmountParameter());".
		/// </summary>
		private string GetInitializeParameterMethodBodyPattern(bool isExecutionContexts) =>
			(isExecutionContexts ? "ExecutionContexts" : "Parameters") + ".Add(Create{0}Parameter());";

		/// <summary>
		/// Returns the first line of a factory body. Execution contexts are constructed as
		/// ExecutionContextItem, and ordinary parameters as ProcessSchemaParameter.
		/// </summary>
		private string GetInitializeParameterConstructorBodyPattern(bool isExecutionContexts) {
			string entityManagerItemClassTypeName = isExecutionContexts
				? nameof(ExecutionContextItem)
				: nameof(ProcessSchemaParameter);
			return "return new " + entityManagerItemClassTypeName + "(this) {";
		}

		/// <summary>
		/// Writes factories for schema parameters and then for execution contexts, with both
		/// feeding one InitializeParameters body. The same excluded property names apply to both,
		/// and only the Add target and constructed type differ.
		/// </summary>
		private void WriteSchemaParametersCreateMethods(ProcessSchema processSchema,
				Collection<MethodCollectionItem> protectedMethods) {
			var initializeParametersBody = new Collection<string>();
			string[] excludingPropertyNames = {
				"DataValueType", "Manager", "Caption", "Position", "ContainerItemIndex", "ManagerItemUId",
				"SourceValue"
			};
			string initializeParameterMethodBodyPattern = GetInitializeParameterMethodBodyPattern(false);
			string initializeParameterConstructorBodyPattern =
				GetInitializeParameterConstructorBodyPattern(false);
			foreach (ProcessSchemaParameter parameter in processSchema.Parameters) {
				WriteSchemaParameterCreateMethod(processSchema, parameter, initializeParametersBody,
					excludingPropertyNames, initializeParameterMethodBodyPattern,
					initializeParameterConstructorBodyPattern, protectedMethods);
			}
			initializeParameterMethodBodyPattern = GetInitializeParameterMethodBodyPattern(true);
			initializeParameterConstructorBodyPattern = GetInitializeParameterConstructorBodyPattern(true);
			foreach (ProcessSchemaParameter executionContext in processSchema.ExecutionContexts) {
				WriteSchemaParameterCreateMethod(processSchema, executionContext, initializeParametersBody,
					excludingPropertyNames, initializeParameterMethodBodyPattern,
					initializeParameterConstructorBodyPattern, protectedMethods);
			}
			// The InitializeParameters body holds one Add line per own parameter or execution
			// context, in collection order, parameters first.
			protectedMethods.Add(new MethodCollectionItem("InitializeParameters", true, string.Empty, true,
				string.Empty, initializeParametersBody));
		}

		/// <summary>
		/// Emits InitializeProperties, the parameter methods, InitializeBaseElements and the
		/// localizable string methods. Inside InitializeBaseElements, lane sets and lanes are
		/// declared first, then container elements, then other flow elements, then non-association
		/// artifacts, then lane links, sequence flows and associations. Later lines refer to locals
		/// declared by earlier ones.
		/// </summary>
		private void WriteSchemaInitializeMethods(SchemaCodeGeneratorResource<ProcessSchema> resource,
				ProcessSchema processSchema, Collection<MethodCollectionItem> protectedMethods) {
			// MaxLoopCount is excluded from the property dump when it equals the engine's value,
			// so it is written only when the schema overrides it. In the other case null takes its
			// place in the exclusion list.
			var maxLoopCount = UserConnection.IProcessEngine.MaxLoopCount;
			var isProcessLoopCountChanged = processSchema.MaxLoopCount != maxLoopCount;
			var initializeBaseElementsMethodBody = new Collection<string>();
			initializeBaseElementsMethodBody.Add($"Name = \"{resource.Name}\";");
			initializeBaseElementsMethodBody.Add(GeneratorUtilities.GenerateProperties(processSchema, 3, ";",
				GenerateExtendedTypeValue, "Name", "Caption", "Parameters", "ExecutionContexts", "Mappings",
				"ResultParameter", "Methods", "LaneSets", "LocalizableStrings", "Usings", "Enabled",
				"IsDelivered", "IsSealed", !isProcessLoopCountChanged ? "MaxLoopCount" : null, "MethodsBody",
				"CompiledMethodsBody", "ZipMethodsBody", "ZipCompiledMethodsBody"));
			// Terminates the final assignment produced by GenerateProperties with a semicolon.
			initializeBaseElementsMethodBody[initializeBaseElementsMethodBody.Count - 1] += ";";
			// RealUId is written only when this generator is not the embedded-process variant.
			if (!IsEmbeddedProcessSchemaGenerator) {
				initializeBaseElementsMethodBody.Add(
					$"RealUId = {GeneratorUtilities.GenerateValue(resource.Item.RealUId)};");
			}
			protectedMethods.Add(new MethodCollectionItem("InitializeProperties", true, string.Empty, true,
				string.Empty, initializeBaseElementsMethodBody));
			WriteSchemaParametersCreateMethods(processSchema, protectedMethods);
			// The variable is reused for the InitializeBaseElements body after
			// InitializeProperties has been added.
			initializeBaseElementsMethodBody = new Collection<string>();
			// Each own lane set and each of its lanes becomes a local named schema{Name}. The
			// later ParentLane and ChildLaneSet lines assign between these locals, so they must be
			// declared first.
			foreach (var laneSet in processSchema.LaneSets) {
				if (laneSet.IsInherited) {
					continue;
				}
				var entityClassName = laneSet.GetType().Name;
				entityClassName = entityClassName.Substring(entityClassName.IndexOf("ProcessSchema",
					StringComparison.Ordinal) + "ProcessSchema".Length);
				initializeBaseElementsMethodBody.Add(
					$"ProcessSchemaLaneSet schema{laneSet.Name} = Create{laneSet.Name}{entityClassName}();");
				initializeBaseElementsMethodBody.Add($"LaneSets.Add(schema{laneSet.Name});");
				foreach (var lane in laneSet.Lanes) {
					entityClassName = lane.GetType().Name;
					entityClassName = entityClassName.Substring(entityClassName.IndexOf("ProcessSchema",
						StringComparison.Ordinal) + "ProcessSchema".Length);
					initializeBaseElementsMethodBody.Add(
						$"ProcessSchemaLane schema{lane.Name} = Create{lane.Name}{entityClassName}();");
					initializeBaseElementsMethodBody.Add(
						$"schema{laneSet.Name}.Lanes.Add(schema{lane.Name});");
				}
			}
			// First pass over container elements only. Their lowercase-named locals must exist
			// before the second pass adds child elements into them.
			foreach (var flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited || (flowElement is ProcessSchemaSequenceFlow)
						|| !(flowElement is IProcessSchemaFlowElementsContainer)) {
					continue;
				}
				// For a parametrized element with parameters, emits Initialize{Name}Parameters,
				// which takes the element and adds one new ProcessSchemaParameter per parameter.
				// This is the method that the container and data object factories call.
				if (flowElement is IParametrizedProcessSchemaElement) {
					var parametrizedElement = flowElement as IParametrizedProcessSchemaElement;
					if (parametrizedElement.Parameters.Count > 0) {
						var parameterCreateMethodBody = new Collection<string>();
						foreach (var parameter in parametrizedElement.Parameters) {
							parameterCreateMethodBody.Add("parametrizedElement.Parameters.Add(" +
								"new ProcessSchemaParameter(this) {");
							parameterCreateMethodBody.Add("\t" + GeneratorUtilities.GenerateProperties(
								parameter, 4, GenerateExtendedTypeValue, "DataValueType", "Manager", "Caption",
								"Position", "ContainerItemIndex", "ManagerItemUId"));
							parameterCreateMethodBody[parameterCreateMethodBody.Count - 1] += ",";
							parameterCreateMethodBody.Add($"\tDataValueType = " +
								$"DataValueTypeManager.GetInstanceByName(\"{parameter.DataValueType.Name}\"),");
							parameterCreateMethodBody.Add("});");
						}
						protectedMethods.Add(new MethodCollectionItem(
							$"Initialize{flowElement.Name}Parameters", false, "IParametrizedProcessSchemaElement " +
							"parametrizedElement", false, string.Empty,
							parameterCreateMethodBody));
					}
				}
				var flowElementEntityClassName = flowElement.GetType().Name;
				flowElementEntityClassName = flowElementEntityClassName.Substring(
					flowElementEntityClassName.IndexOf("ProcessSchema", StringComparison.Ordinal) +
					"ProcessSchema".Length);
				// A top-level element is added to the schema's own FlowElements. A nested element
				// is added to its container's local. For example, Task1 in container Sub1 gives
				// "sub1.FlowElements.Add(task1);".
				var finalContainerPath = string.Empty;
				if (flowElement.Container != null && !(flowElement.Container is ProcessSchema)) {
					var sourceElement = processSchema.GetBaseElementByUId(flowElement.Container.UId);
					finalContainerPath = flowElement.Container.Name.ToLower() + ".";
					// An inherited container has no local in this method, so the generated code
					// fetches it by UId and casts it to its runtime type.
					if (sourceElement.IsInherited) {
						finalContainerPath = $"(({sourceElement.GetType().Name})GetBaseElementByUId(" +
							$"{GeneratorUtilities.GenerateValue(sourceElement.UId)})).";
					}
				}
				initializeBaseElementsMethodBody.Add(string.Format("{0} {1} = Create{2}{3}();",
					flowElement.GetType().Name, flowElement.Name.ToLower(),
					flowElement.Name, flowElementEntityClassName));
				initializeBaseElementsMethodBody.Add(string.Format(finalContainerPath + "FlowElements.Add({0});",
					flowElement.Name.ToLower()));
			}
			// Second pass over the remaining non-container, non-sequence-flow elements, using the
			// same placement rules as the first pass.
			foreach (var flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited || (flowElement is ProcessSchemaSequenceFlow)
						|| (flowElement is IProcessSchemaFlowElementsContainer)) {
					continue;
				}
				if (flowElement is IParametrizedProcessSchemaElement) {
					var parametrizedElement = flowElement as IParametrizedProcessSchemaElement;
					if (parametrizedElement.Parameters.Count > 0) {
						var parameterCreateMethodBody = new Collection<string>();
						foreach (var parameter in parametrizedElement.Parameters) {
							parameterCreateMethodBody.Add("parametrizedElement.Parameters.Add(" +
								"new ProcessSchemaParameter(this) {");
							parameterCreateMethodBody.Add("\t" + GeneratorUtilities.GenerateProperties(
								parameter, 4, GenerateExtendedTypeValue, "DataValueType", "Manager", "Caption",
								"Position", "ContainerItemIndex", "ManagerItemUId"));
							parameterCreateMethodBody[parameterCreateMethodBody.Count - 1] += ",";
							parameterCreateMethodBody.Add($"\tDataValueType = " +
								$"DataValueTypeManager.GetInstanceByName(\"{parameter.DataValueType.Name}\"),");
							// ReferenceSchemaUId is written only when it is set. This pass adds
							// the member and the container pass above does not.
							if (parameter.ReferenceSchemaUId != Guid.Empty) {
								parameterCreateMethodBody.Add("\tReferenceSchemaUId = " +
									GeneratorUtilities.GenerateValue(parameter.ReferenceSchemaUId) + ",");
							}
							parameterCreateMethodBody.Add("});");
						}
						protectedMethods.Add(new MethodCollectionItem(
							$"Initialize{flowElement.Name}Parameters", false, "IParametrizedProcessSchemaElement " +
							"parametrizedElement", false, string.Empty,
							parameterCreateMethodBody));
					}
				}
				var flowElementEntityClassName = flowElement.GetType().Name;
				flowElementEntityClassName = flowElementEntityClassName.Substring(
					flowElementEntityClassName.IndexOf("ProcessSchema", StringComparison.Ordinal) +
					"ProcessSchema".Length);
				var finalContainerPath = string.Empty;
				if (flowElement.Container != null && !(flowElement.Container is ProcessSchema)) {
					var sourceElement = processSchema.GetBaseElementByUId(flowElement.Container.UId);
					finalContainerPath = flowElement.Container.Name.ToLower() + ".";
					if (sourceElement.IsInherited) {
						finalContainerPath = $"(({sourceElement.GetType().Name})GetBaseElementByUId(" +
							$"{GeneratorUtilities.GenerateValue(sourceElement.UId)})).";
					}
				}
				initializeBaseElementsMethodBody.Add(string.Format("{0} {1} = Create{2}{3}();",
					flowElement.GetType().Name, flowElement.Name.ToLower(),
					flowElement.Name, flowElementEntityClassName));
				initializeBaseElementsMethodBody.Add(string.Format(finalContainerPath + "FlowElements.Add({0});",
					flowElement.Name.ToLower()));
			}
			// Artifacts other than associations are added here. Associations are added last, after
			// all flow elements.
			foreach (var artifact in processSchema.Artifacts) {
				if (artifact.IsInherited || (artifact is ProcessSchemaAssociation)) {
					continue;
				}
				var artifactEntityClassName = artifact.GetType().Name;
				artifactEntityClassName = artifactEntityClassName.Substring(
					artifactEntityClassName.IndexOf("ProcessSchema", StringComparison.Ordinal) +
					"ProcessSchema".Length);
				initializeBaseElementsMethodBody.Add(
					string.Format("Artifacts.Add(Create{0}{1}());", artifact.Name, artifactEntityClassName));
			}
			// Lane sets without a ParentLane are skipped, so the generated code leaves that
			// property at its default.
			foreach (var laneSet in processSchema.LaneSets) {
				if (laneSet.IsInherited || (laneSet.ParentLane == null)) {
					continue;
				}
				// The generated lines refer to the lane sets and lanes declared above as local
				// variables named schema{Name}.
				initializeBaseElementsMethodBody.Add($"schema{laneSet.Name}." +
					$"ParentLane = schema{laneSet.ParentLane.Name};");
			}
			foreach (var laneSet in processSchema.LaneSets) {
				if (laneSet.IsInherited) {
					continue;
				}
				foreach (var lane in laneSet.Lanes) {
					if (lane.ChildLaneSet == null) {
						continue;
					}
					initializeBaseElementsMethodBody.Add($"schema{lane.Name}." +
						$"ChildLaneSet = schema{lane.ChildLaneSet.Name};");
				}
			}
			// Sequence flows are added after all nodes and artifacts, directly by factory call and
			// without a local variable.
			foreach (var flowElement in processSchema.GetFlowElements()) {
				if (flowElement.IsInherited || !(flowElement is ProcessSchemaSequenceFlow)) {
					continue;
				}
				var sequenceFlowEntityClassName = flowElement.GetType().Name;
				sequenceFlowEntityClassName = sequenceFlowEntityClassName.Substring(
					sequenceFlowEntityClassName.IndexOf("ProcessSchema", StringComparison.Ordinal) +
					"ProcessSchema".Length);
				initializeBaseElementsMethodBody.Add(string.Format("FlowElements.Add(Create{0}{1}());",
					flowElement.Name, sequenceFlowEntityClassName));
			}
			foreach (var artifact in processSchema.Artifacts) {
				if (artifact.IsInherited || !(artifact is ProcessSchemaAssociation)) {
					continue;
				}
				var artifactEntityClassName = artifact.GetType().Name;
				artifactEntityClassName = artifactEntityClassName.Substring(
					artifactEntityClassName.IndexOf("ProcessSchema", StringComparison.Ordinal) +
					"ProcessSchema".Length);
				initializeBaseElementsMethodBody.Add(
					string.Format("Artifacts.Add(Create{0}{1}());", artifact.Name, artifactEntityClassName));
			}
			protectedMethods.Add(new MethodCollectionItem("InitializeBaseElements", true, string.Empty, true,
				string.Empty, initializeBaseElementsMethodBody));
			// Localizable strings are written after all element methods have been added to
			// protectedMethods.
			AddInitializeSchemaLocalizableStringsMethods(processSchema, protectedMethods);
		}

		/// <summary>
		/// Appends lines to a queue-processing method body. They set the sender name to the node's
		/// name and run the member named after the node, storing its return value in result.
		/// </summary>
		private void PrepareStartEventActivity(ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody) {
			processQueueMethodBody.Add($"\t\tcontext.SenderName = \"{flowNode.Name}\";");
			processQueueMethodBody.Add($"\t\tresult = " +
				$"{flowNode.Name}.Execute(context);");
		}

		/// <summary>
		/// Produces exactly the same two lines as PrepareStartEventActivity.
		/// </summary>
		private void PrepareStartMessageEventActivity(ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody) {
			processQueueMethodBody.Add($"\t\tcontext.SenderName = \"{flowNode.Name}\";");
			processQueueMethodBody.Add($"\t\tresult = " +
				$"{flowNode.Name}.Execute(context);");
		}

		/// <summary>
		/// Builds the condition expression for a flow. A plain sequence flow returns its
		/// ConditionExpression unchanged. A conditional flow with no selected results returns a
		/// call to its generated execute method. Otherwise the result is an OR of checks over the
		/// selected results.
		/// </summary>
		private string GenerateConditionalFlowExpression(ProcessSchemaSequenceFlow flow) {
			var conditionalFlow = flow as ProcessSchemaConditionalFlow;
			if (conditionalFlow == null) {
				return flow.ConditionExpression;
			}
			if (conditionalFlow.ProcessActivitiesSelectedResults.Count == 0) {
				return GetConditionalFlowExpressionExecuteMethodName(conditionalFlow) + "()";
			}
			var conditionalExpressions = new Collection<string>();
			foreach (var pair in conditionalFlow.ProcessActivitiesSelectedResults) {
				var refElement = flow.ProcessSchema.GetBaseElementByUId(pair.Key);
				var activity = refElement as ProcessSchemaActivity;
				if (activity == null) {
					// Every key of the selected results must resolve to an activity, and any other
					// element type throws UnsupportedTypeException.
					throw new UnsupportedTypeException();
				}
				var activityResultParameter = activity.Parameters.GetResultParameter();
				// An activity whose result parameter is named ResultDecisions gets one intersect
				// expression from the helper, which is given the activity and the whole flow. Its
				// Guid list is not traversed here.
				if (activityResultParameter.Name == "ResultDecisions") {
					var conditionalExpression = GenerateConditionalFlowIntersectExpression(activity,
							conditionalFlow);
					conditionalExpressions.Add(conditionalExpression);
					continue;
				}
				// Otherwise one equality per selected Guid. For example, activity Ask with result
				// parameter Result and Guids g1, g2 gives "Ask.Result == g1 || Ask.Result == g2".
				foreach (var guid in pair.Value) {
					conditionalExpressions.Add($"{activity.Name}.{activityResultParameter.Name} == " +
						$"{GeneratorUtilities.GenerateValue(guid)}");
				}
			}
			return conditionalExpressions.GetItemsString(" || ");
		}

		#endregion
	}

	#endregion
}
