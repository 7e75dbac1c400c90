/*
 * Request for one named user property within a schema and manager, answered by
 * GetUserPropertyResponse through the IReturn marker.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class GetUserPropertyRequest: IReturn<GetUserPropertyResponse>
	{
		[DataMember(Name="schemaId")]
		public Guid SchemaId { get; set; }

		[DataMember(Name="propertyName")]
		public string PropertyName { get; set; }

		[DataMember(Name="managerName")]
		public string ManagerName { get; set; }
	}
}
