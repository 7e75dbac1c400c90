namespace Norlelia.Core.Process
{
	/// <summary>
	/// A single validation rule returning its own result.
	/// </summary>
	interface IProcessSchemaValidationRule
	{
		IProcessValidationResult Validate();
	}
}
