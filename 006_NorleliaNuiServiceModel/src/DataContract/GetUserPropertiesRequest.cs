/*
 * Request for a set of user properties, picked by schema id and manager name and answered by
 * GetUserPropertiesResponse.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class GetUserPropertiesRequest: IReturn<GetUserPropertiesResponse>
	{
		[DataMember(Name="schemaId")]
		public Guid SchemaId { get; set; }

		[DataMember(Name="managerName")]
		public string ManagerName { get; set; }
	}
}
