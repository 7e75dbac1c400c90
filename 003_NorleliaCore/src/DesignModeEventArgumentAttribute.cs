namespace Norlelia.Core
{
	#region Class: DesignModeEventArgumentAttribute

	/// <summary>
	/// Поле метаинформации, содержащее описание заимствованного события.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class DesignModeEventArgumentAttribute : BaseDesignModePropertyAttribute
	{
	}

	#endregion

}
