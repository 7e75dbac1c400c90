/*
 * Publishes a process element notification or cancels one by id.
 */
namespace Norlelia.Core.Process
{
	using System;

	public interface IProcessNotifier
	{
		void Cancel(Guid id);

		void Publish(ProcessElementNotification notification);
	}
}
