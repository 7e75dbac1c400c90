namespace Norlelia.Core.Process
{
	/// <summary>
	/// None is zero, so an unassigned value source reads as None.
	/// </summary>
	public enum ProcessSchemaParameterValueSource
	{
		None,
		ConstValue,
		Mapping,
		Script,
		SystemValue,
		SystemSetting,
		EntityMapping,
		SamplingEntityMapping
	}
}
