/*
 * Lists the task variants the schema editor can create, from a plain task through send, receive,
 * user, manual, rule, service and script.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaEditTaskType
	{
		Task,
		Send,
		Receive,
		User,
		Manual,
		BusinessRule,
		Service,
		Script,
	}
}
