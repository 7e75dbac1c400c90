/*
 * Defines the signature of a validation check: it takes a schema and a user connection and returns
 * a validation result.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Core;
	using Norlelia.Core.Process;

	public delegate IProcessValidationResult ProcessValidationRule(ProcessSchema schema,
		UserConnection userConnection);
}
