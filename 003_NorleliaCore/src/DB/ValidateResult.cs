/*
 * Result of a validation: FirstChain is 0, SecondChain is 1, and Error is set explicitly to -1.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum ValidateResult
	{
		FirstChain,
		SecondChain,
		Error = -1
	}
}
