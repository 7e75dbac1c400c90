/*
 * Minimal settable identity of a flow element: a UId and a name.
 */
namespace Norlelia.Core.Process
{
	using System;

	interface IFlowElement
	{
		Guid UId { get; set; }

		string Name { get; set; }
	}
}
