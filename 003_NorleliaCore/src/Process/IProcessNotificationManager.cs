/*
 * Creates, updates and deletes process element notifications; update and delete return bool.
 */
namespace Norlelia.Core.Process
{
	using System;

	interface IProcessNotificationManager
	{
		void Create(ProcessElementNotification notification);
		bool Update(ProcessElementNotification notification);
		bool Delete(Guid id);
	}
}
