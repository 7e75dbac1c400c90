namespace Norlelia.Core
{
	using System;

	#region Class: ObjectDataValueType

	/// <summary>
	/// Values of any type kept in memory only (process parameters of type "Object", which the generated
	/// process copies by reference).
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class ObjectDataValueType : DataValueType
	{
		#region Fields: Private

		private static readonly Guid _objectDataValueTypeUId = new Guid("4447e901-f4cc-45f0-af96-5d06b9ac3a31");

		#endregion

		#region Constructors: Public

		public ObjectDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = _objectDataValueTypeUId;
			Name = "Object";
			Caption.SetResourceInfo("Norlelia.Core", "ObjectDataValueType.Caption", true);
			ValueType = typeof(object);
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
