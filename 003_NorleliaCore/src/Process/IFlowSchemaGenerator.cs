/*
 * Builds a FlowSchema and answers lookups about the process it comes from: parametrized elements
 * by UId, schema parameters by map info or by path, and result value types. Generate returns the
 * schema directly, while TryGenerate and the other Try methods report through a bool and an out
 * value. Parameter lookup also comes in paired Find and Get forms.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core.Entities;
	using Norlelia.Common;

	interface IFlowSchemaGenerator
	{
		IReadOnlyList<ExpressionConverter> ExpressionConvertors { get; }

		FlowSchema Generate();

		IProcessElementMetaInfo GetParametrizedProcessSchemaElement(Guid schemaElementUId);

		IReadOnlyList<IProcessElementMetaInfo> GetParametrizedSchemaElements();

		ProcessSchemaParameter FindProcessSchemaParameter(ProcessParameterMapInfo parameterMapInfo);

		ProcessSchemaParameter GetProcessSchemaParameter(string parameterMapPath);

		ProcessSchemaParameter GetProcessSchemaParameter(ProcessParameterMapInfo parameterMapInfo);

		bool TryGetProcessItemName(string parameterMapPath, out string itemName);

		bool TryGenerate(out FlowSchemaGeneratorResult generatorResult);

		bool TryGetResultParameterValueType(Guid schemaElementUId, out Type type);
	}
}
