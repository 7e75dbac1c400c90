/*
 * Defines requiredness (optional or required) and transition timing: none, after the required
 * items, or after all.
 */
using Norlelia.Common;
using Norlelia.Core.Entities;
using Norlelia.Core.DB;
namespace Norlelia.Core.DcmProcess
{
	public enum RequiredType
	{
		Optional,
		Required
	}
	public enum TransitionType
	{
		None,
		AfterRequired,
		AfterAll
	}
}
