/*
 * Initializes a runner, creates a Process, or runs one and returns it.
 */
namespace Norlelia.Core.Process
{
	interface IProcessRunner
	{
		void Initialize();

		Process CreateProcess();

		Process Run();
	}
}
