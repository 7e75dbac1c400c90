/*
 * Defines a filter item of an entity schema query. The item is named, can be disabled, belongs to
 * a parent query, and is cloneable and serializable as metadata. It adds its joined expressions to
 * a caller's collection and yields its filter instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Norlelia.Common;
namespace Norlelia.Core.Entities
{
	public interface IEntitySchemaQueryFilterItem : ICloneable, IMetaDataSerializable
	{
		string Name { get; set; }
		bool IsEnabled { get; set; }
		EntitySchemaQuery ParentQuery { get; set; }
		void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions);
		IEnumerable<EntitySchemaQueryFilter> GetFilterInstances();
	}
}
