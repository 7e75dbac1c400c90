/*
 * Request to store several user properties at once, given as name-to-value strings for a schema
 * and manager. It is answered by SetUserPropertyResponse, the same reply type the single-property
 * request uses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class SetUserPropertiesRequest: IReturn<SetUserPropertyResponse>
	{
		[DataMember(Name="schemaId")]
		public Guid SchemaId { get; set; }

		[DataMember(Name="propertyCollection")]
		public Dictionary<string, string> PropertyCollection { get; set; }  

		[DataMember(Name="managerName")]
		public string ManagerName { get; set; }
	}
}
