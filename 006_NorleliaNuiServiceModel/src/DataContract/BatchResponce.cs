/*
 * Data contract for a batch reply, serialized with camel-case member names: a status object plus a
 * list of per-query results of any type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using ServiceStack.ServiceInterface.ServiceModel;

	[DataContract]
	public class BatchResponce
	{
		#region Properties: Public

		[DataMember(Name = "responseStatus")]
		public ResponseStatus ResponseStatus {
			get;
			set;
		}

		[DataMember(Name = "queryResults")]
		public List<object> QueryResults {
			get;
			set;
		}

		#endregion
	}
}
