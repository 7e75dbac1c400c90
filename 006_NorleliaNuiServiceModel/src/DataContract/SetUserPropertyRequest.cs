/*
 * Request to store one named user property with a string value for a schema and manager, answered
 * by SetUserPropertyResponse with its success flag and error details.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class SetUserPropertyRequest: IReturn<SetUserPropertyResponse> 
	{
		[DataMember(Name="schemaId")]
		public Guid SchemaId { get; set; }

		[DataMember(Name="propertyName")]
		public string PropertyName { get; set; }  

		[DataMember(Name="propertyValue")]
		public string PropertyValue { get; set; }

		[DataMember(Name="managerName")]
		public string ManagerName { get; set; }
	}
}
