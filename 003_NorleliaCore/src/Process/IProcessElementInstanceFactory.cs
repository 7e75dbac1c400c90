/*
 * Creates a ProcessFlowElement from only a user connection.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Core;

	interface IProcessElementInstanceFactory
	{
		ProcessFlowElement CreateProcessElement(UserConnection userConnection);
	}
}
