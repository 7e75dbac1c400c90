/*
 * Runs a process found by schema name, caption or UId, passing parameter values as a read-only
 * string map that defaults to null. Each kind of lookup has a plain form that returns a
 * ProcessDescriptor and a generic form that returns the named result parameter as TResult. Three
 * lookup keys in two forms give six methods.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;

	public interface IProcessExecutor
	{
		ProcessDescriptor Execute(string processSchemaName,
			IReadOnlyDictionary<string, string> parameterValues = null);

		TResult Execute<TResult>(string processSchemaName, string resultParameterName,
			IReadOnlyDictionary<string, string> parameterValues = null);

		ProcessDescriptor ExecuteByCaption(string processSchemaCaption,
			IReadOnlyDictionary<string, string> parameterValues = null);

		TResult ExecuteByCaption<TResult>(string processSchemaCaption, string resultParameterName,
			IReadOnlyDictionary<string, string> parameterValues = null);

		ProcessDescriptor Execute(Guid processSchemaUId,
			IReadOnlyDictionary<string, string> parameterValues = null);

		TResult Execute<TResult>(Guid processSchemaUId, string resultParameterName,
			IReadOnlyDictionary<string, string> parameterValues = null);
	}
}
