namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Значение параметра бизнес-процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProcessParameterValue
	{

		/// <summary>
		/// Имя параметра бизнес-процесса.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Значение параметра бизнес-процесса.
		/// </summary>
		[DataMember(Name = "value")]
		public string Value { get; set; }

	}
}
