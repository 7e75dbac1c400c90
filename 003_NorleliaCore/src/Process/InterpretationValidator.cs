/*
 * Collects the reasons a process schema may need compiling instead of running interpreted. It does
 * this by calling an ordered list of rule delegates with the schema and the instance's user
 * connection. Each rule returns a result that is empty, a note carrying an execution mode such as
 * Compile or CompileInterpretable, or an error, and Validate gathers the non-empty results into
 * one container. The default rules check, in order, the force-compile flag, the creation version,
 * flow elements, methods, changed methods and parameter values. The parameter rule first generates
 * a flow schema through a generator wrapper, then checks circular self-mappings, binding types and
 * script expressions, and it stops early on errors. ValidateFormulaValue reuses the same pieces to
 * check a single formula.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#endregion

	/// <summary>
	/// Provides functions for the validation of the <see cref="ProcessSchema"/> object.
	/// </summary>
	public class InterpretationValidator : IInterpretationValidator<ProcessSchema>
	{
		/// <summary>
		/// Resource manager used to look up most localized messages built in this class.
		/// </summary>
		private const string ResourceManagerName = "Norlelia.Core";

		/// <summary>
		/// Joins an element name with a parameter name, or a parameter name with a column name, so
		/// messages read like "Task1.Param" or "Param.Column".
		/// </summary>
		private const string NameDelimeter = ".";
		/// <summary>
		/// Passed to every rule on each Validate call; it is fixed for the life of the instance.
		/// </summary>
		private readonly UserConnection _userConnection;

		/// <summary>
		/// The collection of validation procedures for the <see cref="ProcessSchema"/> object.
		/// </summary>
		/// <remarks>
		/// By default contains an implementation for <see cref="GetDefValidationRules"/> method.
		/// </remarks>
		private readonly LinkedList<ProcessValidationRule> _validationRules;
		/// <summary>
		/// The collection of validation procedures for the <see cref="ProcessSchema"/> object.
		/// </summary>
		/// <remarks>
		/// By default contains an implementation for <see cref="GetDefValidationRules"/> method.
		/// </remarks>
		protected LinkedList<ProcessValidationRule> ValidationRules => _validationRules;

		/// <summary>
		/// Treats string and LocalizableString as mutually assignable in either direction; every
		/// other pair of types returns false here, including a type paired with itself, which
		/// callers check separately.
		/// </summary>
		private static bool GetIsImplicitlyCastCompatibleTypesForString(Type fromType, Type toType) {
			return fromType == typeof(string) && toType == typeof(LocalizableString)
				|| toType == typeof(string) && fromType == typeof(LocalizableString);
		}

		/// <summary>
		/// Asks the generator for every parametrized element and runs the per-element script checks
		/// on each one. Elements whose BPMN name is "ST" are left out of this pass. Results are
		/// concatenated in element order.
		/// </summary>
		private static IEnumerable<IProcessValidationResult> ValidateElementsParameterValues(
				ProcessParameterValueProvider provider, Dictionary<string, ProcessParameterInfo> parameterMappings) {

			var validationResults = new LinkedList<IProcessValidationResult>();
			IEnumerable<IProcessElementMetaInfo> parametrizedSchemaElements
				= provider.FlowSchemaGenerator.GetParametrizedSchemaElements();
			foreach (IProcessElementMetaInfo parametrizedElement in parametrizedSchemaElements) {
				if (parametrizedElement.BpmnElementName == "ST") {
					continue;
				}
				IEnumerable<IProcessValidationResult> results = ValidateParameterValues(provider,
					parameterMappings, parametrizedElement);
				validationResults.AddRange(results);
			}
			return validationResults;
		}

		/// <summary>
		/// Compares the type id with the entity column mapping collection type, whose values are
		/// expanded into per-column checks elsewhere.
		/// </summary>
		private static bool GetIsEntityColumnMappingCollectionDataValueType(Guid dataValueTypeUId) {
			return dataValueTypeUId == DataValueType.EntityColumnMappingCollectionDataValueTypeUId;
		}

		/// <summary>
		/// Resolves a parameter map path to the schema parameter it names. It returns false when
		/// the path carries no element UId, so process-level paths never match here, and also when
		/// the generator finds no such parameter.
		/// </summary>
		private static bool GetIsEntityColumnMappingCollectionDataValueType(IFlowSchemaGenerator generator,
				string mapPath) {

			ProcessParameterMapInfo mapInfo = FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(mapPath);
			if (mapInfo.SchemaElementUId.IsEmpty()) {
				return false;
			}
			ProcessSchemaParameter parameter = generator.FindProcessSchemaParameter(mapInfo);
			return (parameter != null) && GetIsEntityColumnMappingCollectionDataValueType(parameter.DataValueTypeUId);
		}

		/// <summary>
		/// Checks one element's parameters whose values are scripts and are not already present in
		/// parameterMappings. Parameters with other sources are checked only when their type is an
		/// entity column mapping collection, which is expanded into per-column script checks.
		/// </summary>
		private static IEnumerable<IProcessValidationResult> ValidateParameterValues(ProcessParameterValueProvider provider,
				Dictionary<string, ProcessParameterInfo> parameterMappings, IProcessElementMetaInfo parametrizedElement) {

			// The default path builder omits the element UId. "CB" elements keep it, so their
			// parameters are looked up by process-level paths and their messages carry no element
			// name prefix.
			Func<Guid, string> getParameterMapPath =
				FlowSchemaGeneratorUtilities.GetProcessParameterPath;
			string schemaElementName = null;
			if (parametrizedElement.BpmnElementName != "CB") {
				schemaElementName = parametrizedElement.Name;
				Guid schemaElementUId = parametrizedElement.UId;
				// Every other element builds paths that include its UId and prefixes its messages
				// with its name.
				getParameterMapPath = parameterUId =>
					FlowSchemaGeneratorUtilities.GetProcessParameterPath(parameterUId, schemaElementUId);
			}
			var validationResults = new LinkedList<IProcessValidationResult>();
			IEnumerable<ProcessSchemaParameter> schemaParameters = parametrizedElement.ForceGetParameters();
			foreach (ProcessSchemaParameter schemaParameter in schemaParameters) {
				ProcessSchemaParameterValue parameterValue = schemaParameter.SourceValue;
				if (parameterValue.Source != ProcessSchemaParameterValueSource.Script) {
					if (GetIsEntityColumnMappingCollectionDataValueType(schemaParameter.DataValueTypeUId)) {
						IEnumerable<IProcessValidationResult> results = ValidateEntityColumnMappings(provider,
							parametrizedElement, schemaParameter);
						validationResults.AddRange(results);
					}
					continue;
				}
				string parameterMapPath = getParameterMapPath(schemaParameter.UId);
				// The map is keyed by parameter path, and parameters found there are checked by
				// ValidateParameterBindingValues when this is reached from
				// ValidateSchemaParameterValues, which passes the same dictionary to both.
				if (parameterMappings.ContainsKey(parameterMapPath)) {
					continue;
				}
				Type valueType;
				// When the generator reports a result value type for the element, that one type is
				// used for all of the element's script parameters; otherwise each parameter's own
				// data value type is used.
				if (!FlowSchemaGeneratorUtilities.TryGetResultParameterValueType(parametrizedElement,
						provider.FlowSchemaGenerator, out valueType)) {
					valueType = schemaParameter.DataValueType.ValueType;
				}
				IProcessValidationResult result = ValidateParameterValue(provider, schemaElementName,
					schemaParameter.Name, valueType, parameterValue.Value);
				if (result != null) {
					validationResults.AddLast(result);
				}
			}
			return validationResults;
		}

		/// <summary>
		/// Deserializes the parameter's column mapping collection and checks each mapping whose
		/// value is a script rather than a binding to a process parameter. Each such value is
		/// validated against the mapped column's value type and reported under the name
		/// "Parameter.Column".
		/// </summary>
		private static IEnumerable<IProcessValidationResult> ValidateEntityColumnMappings(
				ProcessParameterValueProvider provider, IProcessElementMetaInfo parametrizedSchemaElement,
				ProcessSchemaParameter schemaParameter) {

			var validationResults = new LinkedList<IProcessValidationResult>();
			// An empty serialized value means there are no mappings, so the method returns nothing
			// rather than deserializing.
			if (StringUtilities.IsNullOrEmpty(schemaParameter.SourceValue.Value)) {
				return validationResults;
			}
			var columnMappings = EntityColumnMappingCollection.DeserializeValue(schemaParameter.SourceValue);
			ProcessSchema processSchema = schemaParameter.ProcessSchema;
			foreach (EntityColumnMappingItem columnMapping in columnMappings) {
				ProcessSchemaParameterValue columnMappingParameterValue = columnMapping.Value;
				// Items that are not scripts, and scripts that only bind to a process parameter,
				// are skipped.
				if (columnMappingParameterValue.Source != ProcessSchemaParameterValueSource.Script
						|| GetIsProcessParameterBinding(columnMappingParameterValue)) {
					continue;
				}
				// The column is found by its meta path in the entity schema referenced by the
				// mapping item.
				EntitySchemaColumn column = GetEntitySchema(processSchema, columnMapping)
					.GetSchemaColumnByMetaPath(columnMapping.ColumnMetaPath);
				Type valueType = column.ValueType;
				string parameterName = schemaParameter.Name + NameDelimeter + column.Name;
				IProcessValidationResult result = ValidateParameterValue(provider, parametrizedSchemaElement.Name,
					parameterName, valueType, columnMappingParameterValue.Value);
				if (result != null) {
					validationResults.AddLast(result);
				}
			}
			return validationResults;
		}

		/// <summary>
		/// Parses the raw value into map data and lets the generator decide whether the value is a
		/// binding to a process parameter.
		/// </summary>
		private static bool GetIsProcessParameterBinding(ProcessSchemaParameterValue parameterValue) {
			string parameterValueString = parameterValue.Value;
			var parameterMapData = BaseFlowSchemaGenerator<ProcessSchema>.GetParameterMapData(parameterValueString);
			return BaseFlowSchemaGenerator<ProcessSchema>.GetIsProcessParameterBinding(parameterMapData,
				parameterValueString);
		}

		/// <summary>
		/// Builds a temporary parameter pointing at the mapping's schema UId, only so that its
		/// ReferenceSchema property resolves the entity schema.
		/// </summary>
		private static EntitySchema GetEntitySchema(ProcessSchema processSchema, EntityColumnMappingItem columnMapping) {
			var schemaParameter =  new ProcessSchemaParameter(processSchema) {
				ParentMetaSchema = processSchema,
				ReferenceSchemaUId = columnMapping.SchemaUId
			};
			return schemaParameter.ReferenceSchema;
		}

		/// <summary>
		/// Prefers the element's result value type when the generator provides one. A null element,
		/// meaning a process-level parameter, or an element without a result type falls back to the
		/// data value type registered for the parameter info's type UId.
		/// </summary>
		private static Type GetParameterValueType(IProcessElementMetaInfo parametrizedSchemaElement,
				IFlowSchemaGenerator generator, DataValueTypeManager dataValueTypeManager,
				ProcessParameterInfo parameterInfo) {

			if (parametrizedSchemaElement != null
					&& FlowSchemaGeneratorUtilities.TryGetResultParameterValueType(parametrizedSchemaElement,
						generator, out var valueType)) {

				return valueType;
			}
			return dataValueTypeManager.GetInstanceByUId(parameterInfo.DataValueTypeUId).ValueType;
		}

		/// <summary>
		/// Derives the owning element from the map path key; a key with an empty element UId is
		/// treated as process-level and passes a null element.
		/// </summary>
		private static Type GetParameterValueType(KeyValuePair<string, ProcessParameterInfo> parameterData,
				IFlowSchemaGenerator generator, DataValueTypeManager dataValueTypeManager) {
			Guid schemaElementUId = FlowSchemaGeneratorUtilities
				.CreateProcessParameterMapInfo(parameterData.Key).SchemaElementUId;
			IProcessElementMetaInfo parametrizedSchemaElement = schemaElementUId.IsNotEmpty()
				? generator.GetParametrizedProcessSchemaElement(schemaElementUId) : null;
			return GetParameterValueType(parametrizedSchemaElement, generator, dataValueTypeManager,
				parameterData.Value);
		}

		/// <summary>
		/// Picks the process-level message when the path has no element UId; otherwise it uses the
		/// element-level message, which also names the element.
		/// </summary>
		private static string GetCircularDependencyExceptionMessage(IFlowSchemaGenerator generator,
				string mapPath, ProcessParameterInfo parameterInfo) {

			Guid schemaElementUId = FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(mapPath)
				.SchemaElementUId;
			if (schemaElementUId.IsEmpty()) {
				return string.Format(
					new LocalizableString(ResourceManagerName, "FlowSchemaGenerator.Exception.ParameterValueHasCircularBinding"),
					parameterInfo.Name);
			}
			IProcessElementMetaInfo parametrizedSchemaElement = generator.GetParametrizedProcessSchemaElement(schemaElementUId);
			return string.Format(
				new LocalizableString(ResourceManagerName,
					"FlowSchemaGenerator.Exception.ElementParameterValueHasCircularBinding"),
				parametrizedSchemaElement.Name, parameterInfo.Name);
		}

		/// <summary>
		/// Reports every Mapping-source parameter whose value equals its own map path key, for
		/// example key "P1" with value "P1", as a Compile-mode error. The comparison is between a
		/// parameter's value and its own key only.
		/// </summary>
		private static IEnumerable<IProcessValidationResult> ValidateParameterValuesCircularDependency(
			IFlowSchemaGenerator generator, Dictionary<string, ProcessParameterInfo> parametersInfo) {
			var validationResults = new LinkedList<IProcessValidationResult>();
			if (parametersInfo.IsNullOrEmpty()) {
				return validationResults;
			}
			foreach (KeyValuePair<string, ProcessParameterInfo> parameterData in parametersInfo) {
				ProcessParameterInfo parameterInfo = parameterData.Value;
				// A null value is compared as an empty string.
				string parameterValueName = parameterInfo.Value ?? string.Empty;
				if (parameterInfo.Source != ProcessSchemaParameterValueSource.Mapping
						|| parameterData.Key != parameterValueName) {
					continue;
				}
				string message = GetCircularDependencyExceptionMessage(generator, parameterData.Key, parameterInfo);
				validationResults.AddLast(new ProcessValidationResult {
					Message = message,
					ExecutionMode = ExecutionMode.Compile,
					HasErrors = true
				});
			}
			return validationResults;
		}

		private static bool GetIsScriptOrMappingParameterValueSource(ProcessSchemaParameterValueSource source) {
			return source == ProcessSchemaParameterValueSource.Script
				|| source == ProcessSchemaParameterValueSource.Mapping;
		}

		/// <summary>
		/// Returns a container whose Results gather per-parameter outcomes for Script and Mapping
		/// sources. Mapping parameters get a type compatibility result, and script parameters get
		/// an expression check. When the expression passes, the parameters it references are
		/// inspected as well. Entity column mapping collections, whether typed as such on the info
		/// or resolved through the path, are left to the element pass.
		/// </summary>
		private static ProcessValidationResult ValidateParameterBindingValues(ProcessParameterValueProvider provider,
				DataValueTypeManager typeManager, Dictionary<string, ProcessParameterInfo> parametersInfo) {

			var validationResults = new LinkedList<IProcessValidationResult>();
			var result = new ProcessValidationResult {
				Results = validationResults
			};
			IFlowSchemaGenerator generator = provider.FlowSchemaGenerator;
			foreach (KeyValuePair<string, ProcessParameterInfo> parameterData in parametersInfo) {
				ProcessParameterInfo parameterInfo = parameterData.Value;
				ProcessSchemaParameterValueSource source = parameterInfo.Source;
				if (!GetIsScriptOrMappingParameterValueSource(source)
					|| GetIsEntityColumnMappingCollectionDataValueType(parameterInfo.DataValueTypeUId)
					|| GetIsEntityColumnMappingCollectionDataValueType(generator, parameterData.Key)) {
					continue;
				}
				IProcessValidationResult validationResult;
				if (source == ProcessSchemaParameterValueSource.Mapping) {
					validationResult = ValidateParameterMappingTypes(typeManager, parameterData,
						generator, parametersInfo);
					// The mapping result is added even when it is empty, meaning no message and no
					// error.
					validationResults.AddLast(validationResult);
					continue;
				}
				Type valueType = GetParameterValueType(parameterData, generator, typeManager);
				validationResult = ValidateParameterValue(provider, parameterData, valueType);
				// A failing expression skips the check of the parameters it references.
				if (validationResult != null) {
					validationResults.AddLast(validationResult);
					continue;
				}
				IEnumerable<IProcessValidationResult> innerParameterValidationResults
					= ValidateParameterValueTypes(parametersInfo, parameterInfo);
				validationResults.AddRange(innerParameterValidationResults);
			}
			return result;
		}

		/// <summary>
		/// Resolves the target type from the mapped parameter's own element or data type. The
		/// message factory prefers the item name the generator knows for the path and falls back to
		/// the parameter's name.
		/// </summary>
		private static IProcessValidationResult ValidateParameterMappingTypes(DataValueTypeManager typeManager,
				KeyValuePair<string, ProcessParameterInfo> parameterData,
				IFlowSchemaGenerator generator, Dictionary<string, ProcessParameterInfo> parametersInfo) {

			ProcessParameterInfo parameterInfo = parameterData.Value;
			Func<string, string, string> getMesage = (fromTypeName, toTypeName) => {
				string name;
				if (!generator.TryGetProcessItemName(parameterData.Key, out name)) {
					name = parameterInfo.Name;
				}
				return string.Format(
						new LocalizableString(ResourceManagerName,
							"FlowSchemaGenerator.Exception.CannotImplicitlyConvertTypeForItem"),
						fromTypeName, toTypeName, name);
			};
			Type toType = GetParameterValueType(parameterData, generator, typeManager);
			return ValidateParameterBindingValueTypes(typeManager, parametersInfo, parameterInfo,
				toType, getMesage);
		}

		/// <summary>
		/// Looks up the element name from the map path key so the message can be prefixed with it;
		/// process-level paths get no prefix.
		/// </summary>
		private static IProcessValidationResult ValidateParameterValue(ProcessParameterValueProvider provider,
				KeyValuePair<string, ProcessParameterInfo> parameterData, Type type) {

			Guid schemaElementUId = FlowSchemaGeneratorUtilities.CreateProcessParameterMapInfo(parameterData.Key).SchemaElementUId;
			IFlowSchemaGenerator generator = provider.FlowSchemaGenerator;
			string schemaElementName = null;
			if (schemaElementUId.IsNotEmpty()) {
				schemaElementName = generator.GetParametrizedProcessSchemaElement(schemaElementUId).Name;
			}
			ProcessParameterInfo parameterInfo = parameterData.Value;
			return ValidateParameterValue(provider, schemaElementName, parameterInfo.Name, type, parameterInfo.Value);
		}

		private static bool GetIsEntityCollectionDataValueType(Guid dataValueTypeUId) {
			return dataValueTypeUId == DataValueType.EntityCollectionDataValueTypeUId;
		}

		private static string GetMessageCannotImplicitlyConvertType(string fromTypeName, string toTypeName) {
			return string.Format(
					new LocalizableString(ResourceManagerName,
						"FlowSchemaGenerator.Exception.CannotImplicitlyConvertType"),
					fromTypeName, toTypeName );
		}

		/// <summary>
		/// Uses the source parameter's InitialValue as a key into parametersInfo to find the bound
		/// parameter, and takes that parameter's data value type as the "from" type. InitialValue
		/// must be a key of the dictionary, because the indexer throws otherwise. A match, a
		/// string/LocalizableString pair or an int-compatible pair yields an empty result.
		/// </summary>
		private static IProcessValidationResult ValidateParameterBindingValueTypes(DataValueTypeManager typeManager,
				Dictionary<string, ProcessParameterInfo> parametersInfo, ProcessParameterInfo sourceParameterInfo,
				Type toType, Func<string, string, string> getMesage) {

			var result = new ProcessValidationResult();
			string sourceParameterName = sourceParameterInfo.InitialValue;
			ProcessParameterInfo destinationParameterInfo = parametersInfo[sourceParameterName];
			Type fromType = typeManager.GetInstanceByUId(destinationParameterInfo.DataValueTypeUId).ValueType;
			if (fromType == toType
				|| GetIsImplicitlyCastCompatibleTypesForString(fromType, toType)
				|| ProcessExpressionHelper.GetIsImplicitlyCastCompatibleTypesForInt(fromType, toType)) {

				return result;
			}
			// The factory receives short type names, for example "Int32" and "String", and the
			// result becomes a Compile-mode error.
			result.Message = getMesage.Invoke(fromType.Name, toType.Name);
			result.ExecutionMode = ExecutionMode.Compile;
			result.HasErrors = true;
			return result;
		}

		/// <summary>
		/// Walks the paths referenced by a script parameter; every referenced path must be a key in
		/// parametersInfo. A referenced parameter that is an entity collection and has no
		/// referenced paths of its own produces a Compile-mode note named after the script
		/// parameter, not an error.
		/// </summary>
		private static IEnumerable<IProcessValidationResult> ValidateParameterValueTypes(
				Dictionary<string, ProcessParameterInfo> parametersInfo, ProcessParameterInfo parameterInfo) {

			Dictionary<string, string> processParameterInfoPathes = parameterInfo.ProcessParameterInfoPathes;
			var validationResults = new LinkedList<IProcessValidationResult>();
			if (processParameterInfoPathes.IsNullOrEmpty()) {
				return validationResults;
			}
			foreach (string processInfoPath in processParameterInfoPathes.Keys) {
				ProcessParameterInfo processParameterInfo = parametersInfo[processInfoPath];
				if (!processParameterInfo.ProcessParameterInfoPathes.IsNullOrEmpty()
					|| !GetIsEntityCollectionDataValueType(processParameterInfo.DataValueTypeUId)) {
					continue;
				}
				var validationResult = new ProcessValidationResult {
					Message = parameterInfo.Name,
					ExecutionMode = ExecutionMode.Compile
				};
				validationResults.AddLast(validationResult);
			}
			return validationResults;
		}

		/// <summary>
		/// Returns null when the provider accepts the expression for the given type, and otherwise
		/// returns a Compile-mode error.
		/// </summary>
		private static IProcessValidationResult ValidateParameterValue(ProcessParameterValueProvider provider,
				string schemaElementName, string schemaParameterName, Type type, string value) {
			try {
				provider.ValidateExpression(value, type);
				return null;
			} catch (ValidateExpressionException e) {
				// Expression errors are wrapped in the script engine's localized template together
				// with the failing expression; other exceptions use their raw message.
				string message = string.Format(
						new LocalizableString("Norlelia.Core.ScriptEngine",
							"ScriptEngine.Exception.ExecutingExpression"),
						e.Expression, e.Message);
				// For example, element "Task1", parameter "Amount" and message "m" give
				// "Task1.Amount [m]"; without an element name the message is "Amount [m]".
				string validatorName = schemaElementName.IsNullOrEmpty() 
					? schemaParameterName
					: string.Join(NameDelimeter, new[] { schemaElementName, schemaParameterName });
				if (message.IsNotNullOrEmpty()) {
					validatorName += " [" + message + "]";
				}
				return new ProcessValidationResult {
					Message = validatorName,
					HasErrors = true,
					ExecutionMode = ExecutionMode.Compile
				};
			} catch (Exception e) {
				string validatorName = schemaElementName.IsNullOrEmpty() 
					? schemaParameterName
					: string.Join(NameDelimeter, new[] { schemaElementName, schemaParameterName });
				if (e.Message.IsNotNullOrEmpty()) {
					validatorName += " [" + e.Message + "]";
				}
				return new ProcessValidationResult {
					Message = validatorName,
					HasErrors = true,
					ExecutionMode = ExecutionMode.Compile
				};
			}
		}

		/// <summary>
		/// Dispatches on BPMN element name and wraps any notes in one container result; elements
		/// with other names add nothing.
		/// </summary>
		private static IProcessValidationResult ValidateSchemaElements(ProcessSchema processSchema,
				UserConnection userConnection) {
			var validationResults = new LinkedList<IProcessValidationResult>();
			foreach (ProcessSchemaFlowElement flowElement in processSchema.FlowElements) {
				IProcessValidationResult validationResult = null;
				switch (flowElement.BpmnElementName) {
					case "EBG":
						validationResult = ValidateProcessSchemaEventBasedGateway(
							(ProcessSchemaEventBasedGateway)flowElement);
						break;
					case "ST":
						validationResult = ValidateProcessSchemaScriptTask(
							(ProcessSchemaScriptTask)flowElement);
						break;
					case "UT":
						validationResult = ValidateProcessSchemaUserTask(
							(ProcessSchemaUserTask)flowElement);
						break;
				}
				if (validationResult != null) {
					validationResults.AddLast(validationResult);
				}
			}
			return new ProcessValidationResult {
				Results = validationResults
			};
		}

		/// <summary>
		/// An "EBG" element always yields a Compile note named after the element.
		/// </summary>
		private static IProcessValidationResult ValidateProcessSchemaEventBasedGateway(ProcessSchemaEventBasedGateway eventBasedGateway) {
			return new ProcessValidationResult {
				Message = eventBasedGateway.Name,
				ExecutionMode = ExecutionMode.Compile
			};
		}

		/// <summary>
		/// A script task yields a Compile note only when it does not use the flow engine script
		/// version.
		/// </summary>
		private static IProcessValidationResult ValidateProcessSchemaScriptTask(ProcessSchemaScriptTask scriptTaskSchema) {
			IProcessValidationResult result = null;
			if (!scriptTaskSchema.UseFlowEngineScriptVersion) {
				result = new ProcessValidationResult {
					Message = scriptTaskSchema.Name,
					ExecutionMode = ExecutionMode.Compile
				};
			}
			return result;
		}

		/// <summary>
		/// A user task yields a Compile note only when its schema enables custom event handlers and
		/// it has an after-save script; either condition alone adds nothing.
		/// </summary>
		private static IProcessValidationResult ValidateProcessSchemaUserTask(ProcessSchemaUserTask userTask) {
			IProcessValidationResult result = null;
			bool hasAfterActivitySaveScript = userTask.AfterActivitySaveScript.IsNotEmpty();
			if (userTask.Schema.EnableCustomEventHandlers && hasAfterActivitySaveScript) {
				result = new ProcessValidationResult {
					Message = userTask.Name,
					ExecutionMode = ExecutionMode.Compile
				};
			}
			return result;
		}

		/// <summary>
		/// When the schema has a compiled methods body, one captioned note replaces the per-method
		/// check. Otherwise each method that does not use the flow engine script version is noted
		/// by name.
		/// </summary>
		private static IProcessValidationResult ValidateSchemaMethods(ProcessSchema processSchema,
				UserConnection userConnection) {

			var validationResults = new LinkedList<IProcessValidationResult>();
			SchemaMethodCollection methods = processSchema.Methods;
			if (processSchema.CompiledMethodsBody.IsNotNullOrWhiteSpace()) {
				var result = new ProcessValidationResult {
					Message = (string)new LocalizableString("Norlelia.Nui",
						"ProcessSchemaDesigner.Messages.CompiledProcessSchemaMethodsBodyCaption"),
					ExecutionMode = ExecutionMode.Compile
				};
				validationResults.AddLast(result);
			}
			else {
				foreach (SchemaMethod method in methods) {
					if (!method.UseFlowEngineScriptVersion) {
						var result = new ProcessValidationResult {
							Message = method.Name,
							ExecutionMode = ExecutionMode.Compile
						};
						validationResults.AddLast(result);
					}
				}
			}
			return new ProcessValidationResult {
				Results = validationResults
			};
		}

		/// <summary>
		/// Runs only when there are no changed methods. When the schema has method names but the
		/// process is not found in the assembly, it adds one CompileInterpretable note listing
		/// them, for example "M1, M2".
		/// </summary>
		private static IProcessValidationResult ValidateCompiledMethodsInAssembly(ProcessSchema processSchema,
				UserConnection userConnection) {

			var validationResults = new LinkedList<IProcessValidationResult>();
			if (processSchema.ChangedMethods.IsNullOrEmpty()) {
				List<string> methodNames = processSchema.GetMethodNames();
				if (methodNames.IsNotEmpty()
					&& !processSchema.ProcessSchemaManager.GetIsProcessExistsInAssembly(processSchema)) {
					var validationResult = new ProcessValidationResult {
						Message = string.Join(", ", methodNames),
						ExecutionMode = ExecutionMode.CompileInterpretable
					};
					validationResults.AddLast(validationResult);
				}
			}
			return new ProcessValidationResult {
				Results = validationResults
			};
		}

		/// <summary>
		/// Each changed method yields a CompileInterpretable note. With no changed methods it
		/// defers to the assembly check instead.
		/// </summary>
		private static IProcessValidationResult ValidateChangedSchemaMethods(ProcessSchema processSchema,
				UserConnection userConnection) {
			Dictionary<Guid, ChangedSchemaMethod> changedMethodsCollection
				= processSchema.ChangedMethods;
			if (changedMethodsCollection.IsNullOrEmpty()) {
				return ValidateCompiledMethodsInAssembly(processSchema, userConnection);
			}
			var validationResults = new LinkedList<IProcessValidationResult>();
			foreach (ChangedSchemaMethod changedMethod in changedMethodsCollection.Values) {
				var validationResult = new ProcessValidationResult {
					Message = changedMethod.Name,
					ExecutionMode = ExecutionMode.CompileInterpretable
				};
				validationResults.AddLast(validationResult);
			}
			return new ProcessValidationResult {
				Results = validationResults
			};
		}

		/// <summary>
		/// Generates the flow schema and then runs the parameter checks in sequence, appending to
		/// the wrapper's own result. Circular self-mappings stop the sequence first, then binding
		/// errors. After that, process parameter values are checked, followed by each element's.
		/// </summary>
		private static IProcessValidationResult ValidateSchemaParameterValues(ProcessSchema processSchema,
				UserConnection userConnection) {

			var flowSchemaGeneratorWapper = new ParameterValuesValidationRule
				.FlowSchemaGeneratorWrapper(userConnection, processSchema);
			// When generation fails, its result is returned as is and none of the checks below
			// run.
			if (!flowSchemaGeneratorWapper.TryGenerate(out var validationResult)) {
				return validationResult;
			}
			var parameterValueProvider = flowSchemaGeneratorWapper.ParameterValueProvider;
			Dictionary<string, ProcessParameterInfo> parametersInfo
				= flowSchemaGeneratorWapper.ParametersMapInfo;
			LinkedList<IProcessValidationResult> results = validationResult.Results;
			IEnumerable<IProcessValidationResult> circularDependencyValidationResults =
				ValidateParameterValuesCircularDependency(
					parameterValueProvider.FlowSchemaGenerator, parametersInfo);			
			if (circularDependencyValidationResults.IsNotEmpty()) {
				results.AddRange(circularDependencyValidationResults);
				// Remaining checks are skipped because later type and expression checks would
				// follow the self-referencing mappings.
				return GetErrorValidationResult(validationResult);
			}
			DataValueTypeManager typeManager = userConnection.DataValueTypeManager;
			ProcessValidationResult parameterBindingValuesValidationResult
				= ValidateParameterBindingValues(parameterValueProvider, typeManager, parametersInfo);
			results.AddLast(parameterBindingValuesValidationResult);
			if (parameterBindingValuesValidationResult.HasErrors) {
				return GetErrorValidationResult(validationResult);
			}
			IEnumerable<IProcessValidationResult> parametersValidationResults =
				ValidateParameterValues(parameterValueProvider,
					parametersInfo, processSchema);
			results.AddRange(parametersValidationResults);
			IEnumerable<IProcessValidationResult> elementsParametersValidationResults =
				ValidateElementsParameterValues(parameterValueProvider, parametersInfo);
			results.AddRange(elementsParametersValidationResults);
			return validationResult;
		}

		/// <summary>
		/// Builds the message from the ValidatorInfo entries, one per line, and marks the result as
		/// an error. It changes the passed object and returns that same object.
		/// </summary>
		private static IProcessValidationResult GetErrorValidationResult(ProcessValidationResult validationResult) {
			IList<string> validatorsInfo = validationResult.ValidatorInfo;
			validationResult.Message = string.Join(Environment.NewLine, validatorsInfo);
			validationResult.HasErrors = true;
			return validationResult;
		}

		private static IProcessValidationResult ValidateUseForceCompile(
			ProcessSchema processschema,
			UserConnection userConnection) {
			// Results is set explicitly because Validate reads Results.Count on every rule result.
			var result = new ProcessValidationResult {
				Results = new LinkedList<IProcessValidationResult>()
			};
			// With force compile on, a Compile-mode note with a localized message is produced;
			// otherwise the result stays empty and Validate skips it.
			if(processschema.UseForceCompile) {
				result.ExecutionMode = ExecutionMode.Compile;
				result.Message = new LocalizableString(ResourceManagerName, "ProcessSchema.ForceCompileEnabled.Message");
			}
			return result;
		}
		private static IProcessValidationResult ValidateCreatedInVersion(ProcessSchema processschema,
				UserConnection userconnection) {
			var result = new ProcessValidationResult {
				Results = new LinkedList<IProcessValidationResult>()
			};
			// A schema not created in an interpretable version gets a Compile-mode note.
			if (!ProcessSchemaManager.GetIsCreatedInInterpretableVersion(processschema)) {
				result.Message = new LocalizableString(ResourceManagerName,
					"ProcessSchema.CreatedInPreviousApplicationVersion.Message");
				result.ExecutionMode = ExecutionMode.Compile;
			}
			return result;
		}

		/// <summary>
		/// Any exception from the provider becomes an error result carrying the raw message, with
		/// no execution mode set; success returns an empty result.
		/// </summary>
		private static IProcessValidationResult ValidateScriptFormulaValue(ProcessParameterValueProvider provider,
			string formulaValue, Type resultParameterValueType) {
			var validationResult = new ProcessValidationResult();
			try {
				provider.ValidateExpression(formulaValue, resultParameterValueType);
			} catch(Exception e) {
				validationResult = new ProcessValidationResult {
					HasErrors = true,
					Message = e.Message
				};
			}
			return validationResult;
		}

		/// <summary>
		/// Returns a list of validation procedures for the <see cref="ProcessSchema"/> object. You can change the set of procedures
		/// in the <see cref="ValidationRules"/> field.
		/// </summary>
		/// <returns> A <see cref="ProcessSchema"/> object validation procedure. </returns>
		protected static LinkedList<ProcessValidationRule> GetDefValidationRules() {
			// Order matters, because Validate normally stops after the first non-interpretable or
			// erroring result. With the defaults, a force-compile note ends the run before the
			// parameter rule executes, as long as that note is not interpretable.
			var validationRules = new LinkedList<ProcessValidationRule>();
			validationRules.AddLast(ValidateUseForceCompile);
			validationRules.AddLast(ValidateCreatedInVersion);
			validationRules.AddLast(ValidateSchemaElements);
			validationRules.AddLast(ValidateSchemaMethods);
			validationRules.AddLast(ValidateChangedSchemaMethods);
			validationRules.AddLast(ValidateSchemaParameterValues);
			return validationRules;
		}

		/// <summary>
		/// Builds the flow schema for the given schema and looks up the parameter by path. A
		/// Mapping source is checked for type compatibility with the expected result type, using
		/// the plain conversion message. A Script source, or a parameter that cannot be found, has
		/// formulaValue checked as an expression. Any other source returns the wrapper's result
		/// unchanged.
		/// </summary>
		internal static IProcessValidationResult ValidateFormulaValue(UserConnection userConnection,
			BaseProcessSchema processSchema, string formulaValue, string parameterPath, Type resultParameterValueType) {
			var flowSchemaGeneratorWapper = new ParameterValuesValidationRule
				.FlowSchemaGeneratorWrapper(userConnection, processSchema);
			if (!flowSchemaGeneratorWapper.TryGenerate(out var validationResult)) {
				return validationResult;
			}
			var parameterValueProvider = flowSchemaGeneratorWapper.ParameterValueProvider;
			ProcessParameterInfo parameterInfo = parameterValueProvider.ProcessParameterStore
				.FindParameterInfo(processSchema.UId, parameterPath);
			// A missing parameter info is treated as a script.
			switch (parameterInfo?.Source ?? ProcessSchemaParameterValueSource.Script) {
				case ProcessSchemaParameterValueSource.Mapping: {
					return ValidateParameterBindingValueTypes(userConnection.DataValueTypeManager,
						flowSchemaGeneratorWapper.ParametersMapInfo, parameterInfo, resultParameterValueType,
						GetMessageCannotImplicitlyConvertType);
				}
				case ProcessSchemaParameterValueSource.Script: {
					return ValidateScriptFormulaValue(parameterValueProvider, formulaValue, resultParameterValueType);
				}
				default:
					return validationResult;
			}
		}

		/// <summary>
		/// Runs the rules in order and collects each non-empty result. Unless checkAllRules is set,
		/// it stops after the first result that is not interpretable or that has errors. The
		/// container starts in Interpretable mode.
		/// </summary>
		internal ProcessValidationResult Validate(ProcessSchema processSchema, LinkedList<ProcessValidationRule> validationRules,
				bool checkAllRules = false) {
			ValidateUtilities.CheckArgumentNull(processSchema, "processSchema");
			ValidateUtilities.CheckArgumentNull(validationRules, "validationRules");

			var validationResults = new LinkedList<IProcessValidationResult>();
			var result = new ProcessValidationResult {
				ExecutionMode = ExecutionMode.Interpretable,
				Results = validationResults
			};
			foreach (ProcessValidationRule validationRule in validationRules) {
				IProcessValidationResult validationResult = validationRule(
					processSchema, _userConnection);
				// Null and empty results, meaning no nested results and no message, are left out
				// entirely.
				if (validationResult == null) {
					continue;
				}
				if (validationResult.Results.Count == 0 && validationResult.Message.IsNullOrEmpty()) {
					continue;
				}
				// The container takes the message of an erroring rule; with checkAllRules a later
				// erroring rule overwrites an earlier one's message.
				if (validationResult.HasErrors) {
					result.HasErrors = true;
					result.Message = validationResult.Message;
				}
				validationResults.AddLast(validationResult);
				// With checkAllRules every rule runs regardless of errors.
				if (checkAllRules) {
					continue;
				}
				if (!validationResult.IsInterpretable) {
					break;
				}
				if (validationResult.HasErrors) {
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InterpretationValidator"/> class with the specified <see cref="UserConnection"/>.
		/// </summary>
		/// <param name="userConnection">The connection to the database.</param>
		public InterpretationValidator(UserConnection userConnection) {
			// Each instance gets its own copy of the default list, which derived classes can
			// change through ValidationRules before calling Validate.
			_validationRules = GetDefValidationRules();
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
		}

		/// <inheritdoc cref="IInterpretationValidator{T}.Validate(T, bool)"/>
		public ProcessValidationResult Validate(ProcessSchema processSchema, bool checkAllRules) {
			// Uses this instance's rule list, including any changes a derived class made.
			LinkedList<ProcessValidationRule> validationList = ValidationRules;
			return Validate(processSchema, validationList, checkAllRules);
		}

		/// <inheritdoc cref="IInterpretationValidator{T}.Validate(T)"/>
		public ProcessValidationResult Validate(ProcessSchema processSchema) {
			// Stops at the first non-interpretable or erroring rule result.
			return Validate(processSchema, false);
		}
	}
}
