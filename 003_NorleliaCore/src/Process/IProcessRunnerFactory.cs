/*
 * Creates a process runner from a manager name and runner settings.
 */
namespace Norlelia.Core.Process
{
	interface IProcessRunnerFactory
	{
		IProcessRunner Create(string managerName, ProcessRunnerSettings settings);
	}
}
