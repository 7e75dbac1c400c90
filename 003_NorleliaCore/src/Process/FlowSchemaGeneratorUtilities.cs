namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Text;
	using Norlelia.Common;

	#endregion

	#region Class: FlowSchemaGeneratorUtilities

	/// <summary>
	/// Helpers of the flow schema generators: parameter paths in the parameter store, parameter
	/// macros and the converters that turn macros of an expression into code.
	/// </summary>
	public static class FlowSchemaGeneratorUtilities
	{

		#region Constants: Private

		private const char PathSeparator = '.';

		#endregion

		#region Fields: Private

		private static readonly ExpressionConverter[] _expressionConvertors = {
			(userConnection, sb) => GeneratorUtilities.ConvertToCodeSysSettingsMacros(userConnection, sb),
			(userConnection, sb) => GeneratorUtilities.ConvertToCodeSysVariableMacros(userConnection, sb),
			(userConnection, sb) => GeneratorUtilities.ConvertToCodeLookupValueMacros(sb),
			(userConnection, sb) => GeneratorUtilities.ConvertToCodeBooleanMacros(sb),
			(userConnection, sb) => GeneratorUtilities.ConvertToCodeAllDateTimeValuesMacros(sb),
			(userConnection, sb) => GeneratorUtilities.ConvertToCodeTimeSpanValueMacros(sb)
		};

		#endregion

		#region Properties: Public

		/// <summary>
		/// Converters that turn the system macros of an expression (settings, system variables,
		/// lookups, boolean, date and time values) into code, in the order they are applied.
		/// </summary>
		public static IEnumerable<ExpressionConverter> ExpressionConvertors {
			get {
				return _expressionConvertors;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Path of a parameter of the process itself in the parameter store.
		/// </summary>
		/// <summary>
		/// Finds the parameter that takes the result of a formula: the parameter <paramref name="parameterName"/>
		/// of the element <paramref name="elementName"/>, or of the schema when no element is named. The result
		/// type is the parameter's own data value type where it has one, else <paramref name="resultDataValueTypeUId"/>.
		/// The formula text itself is checked by the caller.
		/// </summary>
		/// <exception cref="ItemNotFoundException">No element or parameter of the name.</exception>
		public static ActualizeFormulaResultInfo ActualizeFormulaParameter(BaseProcessSchema schema, string formulaValue,
				Guid resultDataValueTypeUId, string parameterName, string elementName) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			ValidateUtilities.CheckArgumentNullOrEmpty(parameterName, "parameterName");
			ProcessSchemaParameter parameter;
			string parameterPath;
			if (string.IsNullOrEmpty(elementName)) {
				parameter = schema.Parameters.GetByName(parameterName);
				parameterPath = GetProcessParameterPath(parameter.UId);
			} else {
				BaseProcessSchemaElement element = schema.BaseElements.GetByName(elementName);
				var parametrizedElement = element as IParametrizedProcessSchemaElement;
				if (parametrizedElement == null) {
					throw new ItemNotFoundException(parameterName);
				}
				parameter = parametrizedElement.Parameters.GetByName(parameterName);
				parameterPath = GetProcessParameterPath(parameter.UId, element.UId);
			}
			Guid dataValueTypeUId = parameter.DataValueTypeUId == Guid.Empty
				? resultDataValueTypeUId
				: parameter.DataValueTypeUId;
			return new ActualizeFormulaResultInfo(dataValueTypeUId, parameterPath);
		}

		public static string GetProcessParameterPath(Guid parameterUId) {
			return parameterUId.ToString();
		}

		/// <summary>
		/// Path of a parameter of a process element in the parameter store: the element identifier
		/// and the parameter identifier joined with a dot.
		/// </summary>
		public static string GetProcessParameterPath(Guid parameterUId, Guid schemaElementUId) {
			return schemaElementUId.ToString() + PathSeparator + parameterUId.ToString();
		}

		/// <summary>
		/// Path of the value of an entity column read through the parameter at
		/// <paramref name="parameterPath"/>.
		/// </summary>
		public static string GetProcessParameterPath(string parameterPath, string subParameterMetaPath) {
			return parameterPath + PathSeparator + subParameterMetaPath;
		}

		/// <summary>
		/// Makes the parameter reference of a parameter store path.
		/// </summary>
		public static ProcessParameterMapInfo CreateProcessParameterMapInfo(string parameterMapPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(parameterMapPath, "parameterMapPath");
			string[] parts = parameterMapPath.Split(new[] { PathSeparator }, 3);
			if (parts.Length == 1) {
				return new ProcessParameterMapInfo(parts[0]);
			}
			var mapInfo = new ProcessParameterMapInfo(parts[0], parts[1]);
			if (parts.Length == 3) {
				mapInfo.SubParameterMetaPath = parts[2];
			}
			return mapInfo;
		}

		/// <summary>
		/// Makes the run-time description of a schema parameter.
		/// </summary>
		public static ProcessParameterInfo CreateProcessParameterInfo(ProcessSchemaParameter schemaParameter) {
			return BaseFlowSchemaGenerator<ProcessSchema>.CreateProcessParameterInfo(schemaParameter);
		}

		/// <summary>
		/// Macro that reads a property of the process schema, for example its caption.
		/// </summary>
		public static string GetPropertyValueMacros(string propertyName) {
			return "[#[IsOwnerSchema:false].[IsSchema:true].[PropertyValue:" + propertyName + "]#]";
		}

		/// <summary>
		/// Macro that reads the value of a parameter of a process element.
		/// </summary>
		public static string GetSchemaParameterValueMacros(Guid schemaElementUId, Guid parameterUId) {
			return "[#" + StringUtilities.ConcatIfNotEmpty(new[] {
				string.Format(ProcessSchemaParameter.MetaPathTemplates["OwnerSchema"], "false"),
				string.Format(ProcessSchemaParameter.MetaPathTemplates["Schema"], "false"),
				string.Format(ProcessSchemaParameter.MetaPathTemplates["Element"], schemaElementUId),
				string.Format(ProcessSchemaParameter.MetaPathTemplates["Parameter"], parameterUId)
			}, ".") + "#]";
		}

		/// <summary>
		/// Name of the system user task of a case that moves a record from a stage to the next.
		/// </summary>
		public static string GetDcmChangeStageUserTaskName(Guid stageElementUId, Guid nextStageUId) {
			return "ChangeStageUserTask_" + stageElementUId.ToString("N") + "_" + nextStageUId.ToString("N");
		}

		/// <summary>
		/// Gets the value type of the result parameter of an element: the type of the parameter
		/// a formula task writes to, or the type of the parameter marked as the result.
		/// </summary>
		internal static bool TryGetResultParameterValueType(IProcessElementMetaInfo schemaElement,
				IFlowSchemaGenerator flowSchemaGenerator, out Type type) {
			type = null;
			if (schemaElement is ProcessSchemaFormulaTask formulaTask) {
				string resultParameterMetaPath = formulaTask.ResultParameterMetaPath;
				if (string.IsNullOrEmpty(resultParameterMetaPath)) {
					return false;
				}
				ProcessSchemaParameter parameter = flowSchemaGenerator.GetProcessSchemaParameter(resultParameterMetaPath);
				type = parameter.DataValueType.ValueType;
				return true;
			}
			ProcessSchemaParameter resultParameter = schemaElement.ForceGetParameters().GetResultParameter();
			if (resultParameter == null || resultParameter.DataValueType == null) {
				return false;
			}
			type = resultParameter.DataValueType.ValueType;
			return true;
		}

		#endregion

	}

	#endregion

}
