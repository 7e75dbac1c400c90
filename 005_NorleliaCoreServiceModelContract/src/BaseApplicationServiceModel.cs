/*
 * Request and response contracts for application installation info and for managing which packages
 * belong to an application. Most requests name the application by an appId Guid and the package by
 * name or UId. Creating a package sends a full WorkspacePackageDto and gets back a package Guid,
 * while adding existing packages returns one info entry per package with a validity flag and a
 * message. The install and validation info responses share the AppInstallInfo element type.
 */
using System.Runtime.Serialization;
using Norlelia.Core.Packages;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class AppInstallInfoResponse : BaseResponse
	{

		#region Properties: Public

		[DataMember(Name = "appInstallInfos")]
		public System.Collections.Generic.ICollection<Norlelia.Core.Applications.Installation.AppInstallInfo> AppInstallInfos
		{
			get;
			set;
		}

		#endregion

	}

	[DataContract]
	public class ApplicationValidationInfoResponse : BaseResponse
	{

		#region Properties: Public

		[DataMember(Name = "applicationValidationInfos")]
		public System.Collections.Generic.ICollection<Norlelia.Core.Applications.Installation.AppInstallInfo>
			ApplicationValidationInfos { get; set; }

		#endregion

	}

	/// <summary>
	/// The explicit contract name replaces the class name as the data contract name, which
	/// DataContractSerializer uses as the root element name.
	/// </summary>
	[DataContract(Name = "applicationDescriptorInfoRequest")]
	public class ApplicationDescriptorInfoRequest
	{

		#region Properties: Public

		[DataMember(Name = "appDescriptors")]
		public System.Collections.Generic.ICollection<Norlelia.Core.Applications.Installation.ApplicationDescriptorInfo>
			AppDescriptors { get; set; }

		#endregion

	}

	[DataContract]
	public class ApplicationPackageEditableRequest
	{
		/// <summary>
		/// Keyed applicationId, unlike the appId key that the sibling requests use.
		/// </summary>
		[DataMember(Name = "applicationId")]
		public System.Guid ApplicationId
		{
			get; set;
		}
	}

	[DataContract]
	public class ExcludePackageFromAppRequest {
		
		[DataMember(Name = "appId")]
		public System.Guid AppId { get; set; }

		[DataMember(Name = "packageUId")]
		public System.Guid PackageUId { get; set; }


	}

	[DataContract]
	public class CreatePackageInAppRequest
	{

		#region Properties: Public

		[DataMember(Name = "package")]
		public WorkspacePackageDto Package { get; set; }


		[DataMember(Name = "appId")]
		public System.Guid AppId { get; set; }


		#endregion

	}

	[DataContract]
	public class AddExistingPackagesInAppRequest
	{

		#region Properties: Public

		[DataMember(Name = "appId")]
		public System.Guid AppId { get; set; }

		/// <summary>
		/// Key is packagesNames; each entry is a package name string.
		/// </summary>
		[DataMember(Name = "packagesNames")]
		public string[] PackagesNames { get; set; }


		#endregion

	}

	[DataContract]
	public class SetCurrentPackageInAppRequest
	{

		#region Properties: Public

		[DataMember(Name = "appId")]
		public System.Guid AppId { get; set; }

		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }


		#endregion

	}

	[DataContract]
	public class CreatePackageInAppResponse : BaseResponse
	{

		#region Properties: Public

		[DataMember(Name = "packageId")]
		public System.Guid PackageId { get; set; }


		#endregion
	}
	[DataContract]
	public class ExistingPackagesForAppResponse : BaseResponse
	{

		#region Properties: Public

		[DataMember(Name = "packages")]
		public WorkspacePackageDto[] Packages { get; set; }

		#endregion
	}

	[DataContract]
	public class IncludeExistingPackagesInAppInfoDto
	{

		#region Properties: Public

		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }

		[DataMember(Name = "message")]
		public string Message { get; set; }

		[DataMember(Name = "isValid")]
		public bool IsValid { get; set; }

		#endregion
	}

	[DataContract]
	public class AddExistingPackagesInAppResponse : BaseResponse
	{

		#region Properties: Public

		/// <summary>
		/// The plural property is written under the singular key includeInfo, which clients must
		/// use.
		/// </summary>
		[DataMember(Name = "includeInfo")]
		public System.Collections.Generic.IEnumerable<IncludeExistingPackagesInAppInfoDto> IncludeInfos { get; set; }

		#endregion
	}
}
