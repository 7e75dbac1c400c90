namespace Norlelia.Core
{
	using System;

	#region Class: CombinedSourceSchemaDataItem

	/// <summary>
	/// Stored combined client source of a schema in one culture (a row of SysClientUnitSchemaSource).
	/// </summary>
	[Serializable]
	public class CombinedSourceSchemaDataItem
	{
		#region Properties: Public

		public Guid SchemaUId { get; set; }

		public string Hash { get; set; }

		public string BodyRaw { get; set; }

		public string CultureName { get; set; }

		#endregion
	}

	#endregion
}
