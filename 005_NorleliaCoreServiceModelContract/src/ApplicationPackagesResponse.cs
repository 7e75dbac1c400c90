/*
 * Defines the wire contracts for listing, reading, saving and activating packages, all built
 * around WorkspacePackageDto. The list responses, the properties response and a package's own
 * dependency arrays all hold that DTO, and ApplicationPackageDto extends it with one obsolete
 * flag. Members marked EmitDefaultValue = false are not written while they hold false or null, so
 * a reader must take a missing key as that default. Saving returns a compile flag together with
 * per-item validation errors, and NameValuePair stands apart as a plain name and string value
 * pair.
 */
using System.Runtime.Serialization;
using Norlelia.Core.Packages;

namespace Norlelia.Core.ServiceModelContract
{
	using System;

	/// <summary>
	/// Holds derived ApplicationPackageDto entries, so each item carries every WorkspacePackageDto
	/// member plus isApplicationPrimaryPackage.
	/// </summary>
	[DataContract]
	public class ApplicationPackagesResponse : BaseResponse
	{
		[DataMember(Name = "packages")]
		public ApplicationPackageDto[] Packages { get; set; }
	}

	/// <summary>
	/// Uses the same packages key as the application variant but the base DTO type, so no
	/// primary-package flag is written.
	/// </summary>
	[DataContract]
	public class WorkspacePackagesResponse : BaseResponse
	{
		[DataMember(Name = "packages")]
		public WorkspacePackageDto[] Packages { get; set; }
	}

	/// <summary>
	/// Represents application package.
	/// </summary>
	[DataContract]
	public class ApplicationPackageDto : WorkspacePackageDto
	{
		/// <summary>
		/// Specifies whether current application package is primary package for application.
		/// </summary>
		[Obsolete("8.0.0 | Property will be removed in future releases.")]
		[DataMember(Name = "isApplicationPrimaryPackage")]
		public bool IsApplicationPrimaryPackage { get; set; }
	}

	/// <summary>
	/// Represents workspace package.
	/// </summary>
	[DataContract]
	public class WorkspacePackageDto
	{
		[DataMember(Name = "type")]
		public PackageType Type { get; set; }

		[DataMember(Name = "installBehavior")]
		public PackageInstallBehavior InstallBehavior { get; set; }

		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		[DataMember(Name = "createdBy")]
		public string CreatedBy { get; set; }

		[DataMember(Name = "modifiedBy")]
		public string ModifiedBy { get; set; }

		/// <summary>
		/// Timestamps travel as strings; their format is fixed by whatever code fills them, not by
		/// this contract.
		/// </summary>
		[DataMember(Name = "createdOn")]
		public string CreatedOn { get; set; }

		[DataMember(Name = "modifiedOn")]
		public string ModifiedOn { get; set; }

		/// <summary>
		/// With EmitDefaultValue = false a false value is not written, so isChanged appears only
		/// when true; the three flags below behave the same way.
		/// </summary>
		[DataMember(Name = "isChanged", EmitDefaultValue = false)]
		public bool IsChanged { get; set; }

		[DataMember(Name = "isLocked", EmitDefaultValue = false)]
		public bool IsLocked { get; set; }

		[DataMember(Name = "isInactive", EmitDefaultValue = false)]
		public bool IsInactive { get; set; }

		[DataMember(Name = "isReadOnly", EmitDefaultValue = false)]
		public bool IsReadOnly { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "position")]
		public int Position { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "maintainer")]
		public string Maintainer { get; set; }

		[DataMember(Name = "repositoryAddress", EmitDefaultValue = false)]
		public string RepositoryAddress { get; set; }

		[DataMember(Name = "repositoryName", EmitDefaultValue = false)]
		public string RepositoryName { get; set; }

		/// <summary>
		/// Holds further WorkspacePackageDto objects, so dependencies serialize recursively with
		/// their own nested arrays; a null array is omitted.
		/// </summary>
		[DataMember(Name = "dependsOnPackages", EmitDefaultValue = false)]
		public WorkspacePackageDto[] DependsOnPackages { get; set; }

		[DataMember(Name = "dependentPackages", EmitDefaultValue = false)]
		public WorkspacePackageDto[] DependentPackages { get; set; }

		[DataMember(Name = "version", EmitDefaultValue = false)]
		public string Version { get; set; }

		[DataMember(Name = "fullPackageVersion", EmitDefaultValue = false)]
		public string FullPackageVersion { get; set; }

		/// <summary>
		/// Script lists are omitted while null, so a missing key means no scripts.
		/// </summary>
		[DataMember(Name = "beforePackageInstall", EmitDefaultValue = false)]
		public InstallScriptDto[] BeforePackageInstall { get; set; }

		[DataMember(Name = "afterPackageInstall", EmitDefaultValue = false)]
		public InstallScriptDto[] AfterPackageInstall { get; set; }

		[DataMember(Name = "beforePackageUninstall", EmitDefaultValue = false)]
		public InstallScriptDto[] BeforePackageUninstall { get; set; }

		[DataMember(Name = "installType")]
		public SysPackageInstallType InstallType { get; set; }

		[DataMember(Name = "hotfixState")]
		public Norlelia.Core.Packages.Editability.PackageHotfixState HotfixState
		{
			get; set;
		}
	}

	[DataContract]
	public class PackageHotfixDto
	{
		[DataMember(Name="uId")]
		public Guid UId { get; set; }
		
	}

	[DataContract]
	public class PackagePropertiesResponse : BaseResponse
	{
		[DataMember(Name = "package")]
		public WorkspacePackageDto Package { get; set; }
	}

	[DataContract]
	public class PackageActivationResponse : BaseResponse
	{
		/// <summary>
		/// A sequence assigned here is only enumerated when the response is serialized, so a lazy
		/// query runs at that point.
		/// </summary>
		[DataMember(Name = "packagesActivationResults")]
		public System.Collections.Generic.IEnumerable<PackageActivationResultDto> PackagesActivationResults { get; set; }
	}

	[DataContract]
	public class PackageDependenciesResponse : BaseResponse
	{
		[DataMember(Name = "metaData")]
		public string MetaData { get; set; }

		
		/// <summary>
		/// Two-level map: the outer string key selects an inner dictionary of string keys to string
		/// values, so one lookup is Resources[outer][inner].
		/// </summary>
		[DataMember(Name = "resources")]
		public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> Resources { get; set; }

	}

	[DataContract]
	public class SavePackagePropertiesResponse : BaseResponse
	{
		[DataMember(Name = "compilationRequired")]
		public bool CompilationRequired { get; set; }

		/// <summary>
		/// Per-item errors naming package, item, item type and item manager, returned alongside the
		/// compilationRequired flag.
		/// </summary>
		[DataMember(Name = "validationErrors")]
		public ValidationErrorDto[] ValidationErrors { get; set; }
	}

	[DataContract]
	public class ValidationErrorDto
	{
		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }

		[DataMember(Name = "itemName")]
		public string ItemName { get; set;  }

		[DataMember(Name = "itemType")]
		public string ItemType { get; set; }

		[DataMember(Name = "itemManagerName")]
		public string ItemManagerName { get; set; }

		[DataMember(Name = "message")]
		public string Message { get; set; } 
	}

	/// <summary>
	/// Represents a named <see cref="string"/> value which can go through Javascript to C# deserialization.
	/// </summary>
	[DataContract]
	[Serializable]
	public class NameValuePair
	{
		/// <summary>
		/// Value name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// <see cref="string"/> value.
		/// </summary>
		[DataMember(Name = "value")]
		public string Value { get; set; }
	}
}
