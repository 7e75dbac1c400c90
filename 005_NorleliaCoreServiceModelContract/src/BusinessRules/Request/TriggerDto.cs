/*
 * One client trigger; its type must parse to a trigger enum member, or conversion throws.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Request
{
	using System.Runtime.Serialization;

	[DataContract]
	public class TriggerDto
	{

		[DataMember(Name = "type")]
		public string Type { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }
	}
}
