/*
 * Enumerable set of process schema elements with lookup by UId or by name; each key has a Find
 * form and a Get form.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;

	public interface IBaseProcessSchemaElements : IEnumerable<BaseProcessSchemaElement>
	{
		BaseProcessSchemaElement FindByUId(Guid uid);

		BaseProcessSchemaElement GetByUId(Guid uid);

		BaseProcessSchemaElement FindByName(string name);

		BaseProcessSchemaElement GetByName(string name);
	}
}
