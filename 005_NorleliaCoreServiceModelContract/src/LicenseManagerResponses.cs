/*
 * License-manager contracts: one response pairs License and LicensedUser arrays, another lists
 * package Guids. UsersLicensePackages sends sets of user Guids and package Guids together, and
 * UploadLicenses carries license data as a single string.
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class LicenseDataResponse : BaseResponse
	{
		[DataMember(Name = "licenses")]
		public License[] Licenses { get; set; }

		[DataMember(Name = "users")]
		public LicensedUser[] Users { get; set; }
	}
	[DataContract]
	public class UsersPackagesResponse : BaseResponse
	{
		[DataMember(Name = "packageIds")]
		public Guid[] PackageIds { get; set; }
	}

	[DataContract]
	public class UsersLicensePackages
	{
		[DataMember(Name = "userIds")]
		public Guid[] UserIds { get; set; }

		[DataMember(Name = "packageIds")]
		public Guid[] PackageIds { get; set; }
	}

	[DataContract]
	public class UploadLicenses
	{
		/// <summary>
		/// Container for license data in base64 encoding
		/// </summary>
		[DataMember(Name = "licData")]
		public string LicData { get; set; }
	}
}
