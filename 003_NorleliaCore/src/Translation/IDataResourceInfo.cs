using System;
namespace Norlelia.Core.Translation
{
	/// <summary>
	/// Information about a resource stored in a column of a table.
	/// </summary>
	internal interface IDataResourceInfo
	{
		string SchemaName { get; }
		string ColumnName { get; }
		Guid Key { get; }
	}
}
