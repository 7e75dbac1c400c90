/*
 * Registers the data value type whose values are EntityCollection objects. The constructor sets
 * its UId, name, localizable caption resource and value type, and CreateDataValueTypeEditor makes
 * the type edited with a text editor.
 */
namespace Norlelia.Core
{
	using Norlelia.Core.Entities;

	#region Class: EntityDataValueType

	/// <summary>
	/// Records of the reference schema that a process parameter holds.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class EntityDataValueType : DataValueType
	{
		#region Constructors: Public

		public EntityDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = EntityCollectionDataValueTypeUId;
			// The registered name follows the value type, EntityCollection, rather than this
			// class's name.
			Name = "EntityCollection";
			Caption.SetResourceInfo("Norlelia.Core", "EntityDataValueType.Caption", true);
			ValueType = typeof(EntityCollection);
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
