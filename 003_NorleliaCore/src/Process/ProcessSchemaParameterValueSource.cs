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
		SamplingEntityMapping,
		/// <summary>
		/// The value given to the parameter itself; kept with the schema like a constant value.
		/// </summary>
		Value,
		// The names that ProcessSchemaScriptTask and ExecutionContextItem use, for the same sources.
		Const = ConstValue,
		Code = Script
	}
}
