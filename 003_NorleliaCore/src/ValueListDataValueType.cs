namespace Norlelia.Core
{
	using System;

	#region Class: ValueListDataValueType

	/// <summary>
	/// Values taken from a value list schema (the type named "ValueList" that
	/// <c>EntitySchemaColumnDef.IsValueListDataValueType</c> looks for): kept as text, shown as the
	/// display value of the list item.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class ValueListDataValueType : TextDataValueType
	{
		#region Constructors: Public

		public ValueListDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = new Guid("{5A0E5D8C-4F4B-4E7B-9B0C-6C2D7E8A1F31}");
			Name = "ValueList";
			Caption.SetResourceInfo("Norlelia.Core", "ValueListDataValueType.Caption", true);
		}

		#endregion
	}

	#endregion
}
