/*
 * The in modifier lets a validator for a base schema type stand in for a derived type; one
 * overload adds checkAllRules.
 */
namespace Norlelia.Core.Process
{
	public interface IInterpretationValidator<in TProcessSchema> where TProcessSchema : BaseProcessSchema
	{
		ProcessValidationResult Validate(TProcessSchema processSchema, bool checkAllRules);

		ProcessValidationResult Validate(TProcessSchema processSchema);
	}
}
