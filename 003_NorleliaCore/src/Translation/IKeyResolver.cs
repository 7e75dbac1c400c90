/*
 * Declares how resource keys are built for configuration items and for the data values of single
 * records.
 */
using System;
namespace Norlelia.Core.Translation
{
	internal interface IKeyResolver
	{
		string CreateConfigurationResourceKey(string schemaName, string resourceItemName);
		string CreateDataResourceKey(string schemaName, string columnName, Guid dataKey);
	}
}
