using System.Collections.Generic;

namespace Norlelia.Core.Process {
	/// <summary>
	/// Класс для запуска процесса с началом в появлением таймерного события поиска
	/// </summary>
	public class StartTimerEventJob : IJobExecutor
	{

		#region Interface: public
		/// <summary>
		/// Выполняет задание
		/// </summary>
		/// <param name="userConnection">Пользовательское подключение</param>
		public void Execute(UserConnection userConnection, IDictionary<string, object> parameters)
		{
			// Both parameters are written as strings by StartTimerScheduleSynchronizer; a missing
			// key or a value that is not a Guid throws here and the process does not run.
			IProcessEngine processEngine = userConnection.IProcessEngine;
			var processUid = new System.Guid(parameters["ProcessUId"].ToString());
			// The schema is looked up by UId only to get its Id, which is what
			// RunProcessByStartTimerEvent takes.
			ISchemaManagerItem processSchemaReference = userConnection.ProcessSchemaManager.GetItemByUId(processUid);
			var elementUId = new System.Guid(parameters["ElementUId"].ToString());
			processEngine.RunProcessByStartTimerEvent(processSchemaReference.Id, elementUId);
		}

		#endregion

	}
}
