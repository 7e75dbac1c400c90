namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;

	#region Class: EntitySchemaColumnMap

	/// <summary>
	/// Maps entity column value names (keys) to the names of data source columns (values).
	/// </summary>
	[Serializable]
	public class EntitySchemaColumnMap : Dictionary<string, string>
	{

		#region Constructors: Public

		public EntitySchemaColumnMap() : base(StringComparer.Ordinal) {
		}

		#endregion

	}

	#endregion

}
