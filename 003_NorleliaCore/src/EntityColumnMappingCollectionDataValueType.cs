namespace Norlelia.Core
{
	using Norlelia.Core.Process;

	#region Class: EntityColumnMappingCollectionDataValueType

	/// <summary>
	/// Values of the columns of a record that a process element sets, each mapped to a column of the reference schema.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class EntityColumnMappingCollectionDataValueType : DataValueType
	{
		#region Constructors: Public

		public EntityColumnMappingCollectionDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = EntityColumnMappingCollectionDataValueTypeUId;
			Name = "EntityColumnMappingCollection";
			Caption.SetResourceInfo("Norlelia.Core", "EntityColumnMappingCollectionDataValueType.Caption", true);
			ValueType = typeof(EntityColumnMappingCollection);
		}

		#endregion

		#region Methods: Protected

		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("TextEdit", "textedit");
		}

		#endregion
	}

	#endregion
}
