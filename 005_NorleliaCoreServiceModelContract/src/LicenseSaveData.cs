/*
 * Describes one license package change: user Guids to add, user Guids to remove, the package Guid
 * and the SysLicSource involved.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Core.Licensing;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class LicenseSaveData
	{
		[DataMember(Name = "addedUsers")]
		public Guid[] AddedUsers { get; set; }

		[DataMember(Name = "deletedUsers")]
		public Guid[] DeletedUsers { get; set; }

		[DataMember(Name = "packageId")]
		public Guid PackageId { get; set; }

		[DataMember(Name = "source")]
		public SysLicSource Source { get; set; }
	}
}
