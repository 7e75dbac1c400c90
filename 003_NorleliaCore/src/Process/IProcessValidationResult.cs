/*
 * Validation outcome with error and interpretability flags, a message, an execution mode, info
 * lines and a linked list of nested results.
 */
namespace Norlelia.Core.Process
{
	using System.Collections.Generic;
	using Norlelia.Core;

	public interface IProcessValidationResult
	{
		bool HasErrors { get; }

		bool IsInterpretable { get; }

		string Message { get; set; }

		ExecutionMode ExecutionMode { get; set; }

		IList<string> ValidatorInfo {get;}

		LinkedList<IProcessValidationResult> Results { get; set; }
	}
}
