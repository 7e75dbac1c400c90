/*
 * License-manager contracts: License describes one license for a package with a count, type, start
 * and due dates and an active flag, and LicensedUser describes a user by LookupValue, email, job
 * title and SysLicSource. The remaining classes wrap single values such as a customer id, an
 * assembly version or one boolean operation status, and LicenseManagerSysSettingsResponse nests
 * one named setting item.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Core.Configuration;
using Norlelia.Core.Licensing;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class License
	{
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		[DataMember(Name = "packageId")]
		public Guid PackageId { get; set; }

		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }

		[DataMember(Name = "count")]
		public int Count { get; set; }

		[DataMember(Name = "type")]
		public SysLicType Type { get; set; }

		/// <summary>
		/// Dates travel as strings; their format is set by the code that fills them.
		/// </summary>
		[DataMember(Name = "startDate")]
		public string StartDate { get; set; }

		[DataMember(Name = "dueDate")]
		public string DueDate { get; set; }

		[DataMember(Name = "isActive")]
		public bool IsActive { get; set; }
	}

	[DataContract]
	public class LicensesResponse : BaseResponse
	{
		[DataMember(Name = "licenses")]
		public License[] Licenses { get; set; }
	}
	
	[DataContract]
	public class LicensedUser
	{
		[DataMember(Name = "sysAdminUnit")]
		public LookupValue SysAdminUnit { get; set; }

		[DataMember(Name = "email")]
		public string Email { get; set; }

		[DataMember(Name = "jobTitle")]
		public string JobTitle { get; set;}

		[DataMember(Name = "source")]
		public SysLicSource Source { get; set;}
	}

	[DataContract]
	public class UsersListResponse : BaseResponse
	{
		[DataMember(Name = "users")]
		public LicensedUser[] Users { get; set; }
	}

	[DataContract]
	public class CustomerIdResponse : BaseResponse
	{
		[DataMember(Name = "customerId")]
		public string CustomerId { get; set; }
	}

	[DataContract]
	public class AssemblyVersionResponse : BaseResponse
	{
		[DataMember(Name = "assemblyVersion")]
		public string AssemblyVersion { get; set; }
	}

	[DataContract]
	public class LicenseManagerSysSettingsResponse : BaseResponse
	{
		[DataMember(Name = "values")]
		public LicenseManagerSysSettings Values { get; set; }
	}

	[DataContract]
	public class LicenseManagerSysSettings
	{
		/// <summary>
		/// Key UseNewShell is capitalized, unlike every other key in this file.
		/// </summary>
		[DataMember(Name = "UseNewShell")]
		public LicenseManagerSysSettingsItem UseNewShell { get; set; }
	}

	[DataContract]
	public class LicenseManagerSysSettingsItem
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }
		/// <summary>
		/// Typed object so the setting can hold any value; how it is written depends on its runtime
		/// type.
		/// </summary>
		[DataMember(Name = "value")]
		public object Value { get; set; }
	}

	[DataContract]
	public class LicOperationStatusResponse : BaseResponse
	{
		[DataMember(Name = "licOperationStatus")]
		public bool LicOperationStatus { get; set; }
	}
}
