namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Базовый класс запроса завуска бизнес-процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public abstract class BaseRunProcessRequest
	{
		/// <summary>
		/// Параметры бизнес-процесса.
		/// </summary>
		[DataMember(Name = "parameterValues")]
		public ProcessParameterValueCollection ParameterValues { get; set; }
	}
}
