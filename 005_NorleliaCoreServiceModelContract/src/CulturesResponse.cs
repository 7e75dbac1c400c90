/*
 * Returns a cultures array of CultureDto items, each giving a culture's Guid, name, title and
 * whether it is active.
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class CulturesResponse : BaseResponse
	{
		[DataMember(Name = "cultures")]
		public CultureDto[] Cultures { get; set; }
	}

	[DataContract]
	public class CultureDto
	{
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "title")]
		public string Title { get; set; }

		[DataMember(Name = "isActive")]
		public bool IsActive { get; set; }
	}
}
