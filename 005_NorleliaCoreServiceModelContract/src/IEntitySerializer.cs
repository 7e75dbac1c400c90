/*
 * Declares the conversion of an Entity into a dictionary keyed by string, using a map of column
 * names.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	
	public interface IEntitySerializer
	{
			
		Dictionary<string, object> Serialize(Entity entity, Dictionary<string, string> columnNameMap);
	}
}
