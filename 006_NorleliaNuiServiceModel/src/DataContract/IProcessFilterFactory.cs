/*
 * Builds a Filters object for a process from a filters string.
 */
using Norlelia.Core.Process;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	public interface IProcessFilterFactory
	{
		Filters Create(Process process, string filters);
	}
}
