namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ParameterValuesValidationRule

	/// <summary>
	/// Checks the parameter values of the elements of a schema that is interpreted: every formula
	/// must compile and give a value of the type of its parameter.
	/// </summary>
	internal class ParameterValuesValidationRule : BaseProcessSchemaValidationRule<BaseProcessSchema>
	{

		#region Class: FlowSchemaGeneratorWrapper

		/// <summary>
		/// Generates the flow schema of a schema and a provider of its parameter values, reporting
		/// a parameter that cannot be generated as a validation error.
		/// </summary>
		internal class FlowSchemaGeneratorWrapper
		{

			#region Fields: Private

			private readonly UserConnection _userConnection;
			private readonly BaseProcessSchema _schema;

			#endregion

			#region Constructors: Public

			public FlowSchemaGeneratorWrapper(UserConnection userConnection, BaseProcessSchema schema) {
				_userConnection = userConnection;
				_schema = schema;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// Provider of the parameter values of the schema.
			/// </summary>
			public ProcessParameterValueProvider ParameterValueProvider { get; private set; }

			/// <summary>
			/// Parameters of the generated flow schema, by path.
			/// </summary>
			public Dictionary<string, ProcessParameterInfo> ParametersMapInfo { get; private set; }

			#endregion

			#region Methods: Public

			/// <summary>
			/// Generates the flow schema; returns false with an error result when a parameter of
			/// the schema is not valid.
			/// </summary>
			public bool TryGenerate(out ProcessValidationResult validationResult) {
				validationResult = new ProcessValidationResult {
					ExecutionMode = ExecutionMode.Interpretable,
					Results = new LinkedList<IProcessValidationResult>()
				};
				IFlowSchemaGenerator generator = _schema.DependencyFactory.FlowSchemaGenerator;
				FlowSchema flowSchema;
				try {
					flowSchema = generator.Generate();
				} catch (ProcessParameterValidateException e) {
					validationResult.HasErrors = true;
					validationResult.Message = e.Message;
					return false;
				}
				ParametersMapInfo = flowSchema.ParametersMapInfo;
				var parameterStore = new ProcessParameterMemoryStore();
				parameterStore.SaveParametersInfo(_schema.UId, ParametersMapInfo);
				ParameterValueProvider = new ProcessParameterValueProvider(_userConnection, _schema.UId, _schema,
					parameterStore) {
					FlowSchemaGenerator = generator
				};
				return true;
			}

			#endregion

		}

		#endregion

		#region Constructors: Public

		public ParameterValuesValidationRule(BaseProcessSchema schema, UserConnection userConnection)
			: base(schema, userConnection) { }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Checks every formula among the parameter values of the schema.
		/// </summary>
		public override IProcessValidationResult Validate() {
			var wrapper = new FlowSchemaGeneratorWrapper(UserConnection, Schema);
			if (!wrapper.TryGenerate(out ProcessValidationResult validationResult)) {
				return validationResult;
			}
			ProcessParameterValueProvider provider = wrapper.ParameterValueProvider;
			foreach (KeyValuePair<string, ProcessParameterInfo> pair in wrapper.ParametersMapInfo) {
				ProcessParameterInfo parameterInfo = pair.Value;
				if (parameterInfo.Source != ProcessSchemaParameterValueSource.Script
						|| string.IsNullOrEmpty(parameterInfo.Value)) {
					continue;
				}
				DataValueType dataValueType = UserConnection.DataValueTypeManager.FindInstanceByUId(
					parameterInfo.DataValueTypeUId);
				try {
					provider.ValidateExpression(parameterInfo.Value, dataValueType?.ValueType);
				} catch (Exception e) {
					validationResult.HasErrors = true;
					validationResult.Message = parameterInfo.Name + ": " + e.Message;
					validationResult.Results.AddLast(new ProcessValidationResult {
						HasErrors = true,
						Message = validationResult.Message
					});
				}
			}
			return validationResult;
		}

		/// <summary>
		/// Checks one formula of a parameter of the schema.
		/// </summary>
		public static IProcessValidationResult ValidateFormulaValue(UserConnection userConnection,
				BaseProcessSchema processSchema, string formulaValue, string parameterPath, Type resultParameterValueType) {
			return InterpretationValidator.ValidateFormulaValue(userConnection, processSchema, formulaValue,
				parameterPath, resultParameterValueType);
		}

		#endregion

	}

	#endregion

}
