namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.ObjectModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// Коллекция значений параметров бизнес-процесса.
	/// </summary>
	[CollectionDataContract(Name = "parameterValues", ItemName = "parameter")]
	public class ProcessParameterValueCollection : Collection<ProcessParameterValue>
	{
	}
}
