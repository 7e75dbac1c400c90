/*
 * Defines the request and response bodies for repository and package operations. Requests are
 * built by inheritance: RepositoryNameDataContract supplies repositoryName, RepositoryDataContract
 * adds repositoryUri and active, and the modify contract adds originalRepositoryName on top of
 * both, while the delete and packages contracts reuse the bare name. Responses derive from
 * BaseResponse. The list responses copy their input into arrays in the constructor, and their
 * parameterless constructors pass an empty sequence, so a response built in code serializes an
 * empty array rather than null.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Common;
using Norlelia.Core.Packages;


namespace Norlelia.Core.ServiceModelContract
{
	#region Class: LoginDataContract

	[DataContract]
	public class LoginDataContract
	{
		#region Properties: Public

		[DataMember(Name = "username")]
		public string Username { get; set; }

		[DataMember(Name = "password")]
		public string Password { get; set; }

		[DataMember(Name = "repositoryName")]
		public string RepositoryName { get; set; }

		#endregion
	}

	#endregion

	#region Class: RepositoryNameDataContract

	[DataContract]
	public class RepositoryNameDataContract
	{
		#region Properties: Public

		[DataMember(Name = "repositoryName")]
		public string RepositoryName { get; set; }

		#endregion
	}

	#endregion

	#region Class: RepositoryDataContract

	[DataContract]
	public class RepositoryDataContract : RepositoryNameDataContract
	{
		#region Properties: Public

		[DataMember(Name = "repositoryUri")]
		public string RepositoryUri { get; set; }

		[DataMember(Name = "active")]
		public bool Active { get; set; }

		#endregion
	}

	#endregion

	#region Class: ModifyRepositoryDataContract

	[DataContract]
	public class ModifyRepositoryDataContract : RepositoryDataContract
	{
		#region Properties: Public

		[DataMember(Name = "originalRepositoryName")]
		public string OriginalRepositoryName { get; set; }

		#endregion
	}

	#endregion

	#region Class: DeleteRepositoryDataContract

	/// <summary>
	/// Adds no members, so its body is only repositoryName.
	/// </summary>
	[DataContract]
	public class DeleteRepositoryDataContract : RepositoryNameDataContract
	{
	}

	#endregion

	#region Class: PackagesDataContract

	[DataContract]
	public class PackagesDataContract : RepositoryNameDataContract
	{
	}

	#endregion

	#region Class: VersionsDataContract

	/// <summary>
	/// Derives from the package base, not the repository one, so its body holds both packageName
	/// and repositoryName.
	/// </summary>
	[DataContract]
	public class VersionsDataContract : PackageDataContract
	{
		#region Properties: Public

		[DataMember(Name = "repositoryName")]
		public string RepositoryName { get; set; }

		#endregion
	}

	#endregion

	#region Class: CheckAuthenticationResponse

	[DataContract]
	public class CheckAuthenticationResponse : BaseResponse
	{
		#region Constructors: Public

		/// <summary>
		/// Chains to the bool constructor with false, so a response built without an argument
		/// reports not authenticated.
		/// </summary>
		public CheckAuthenticationResponse() : this(false)
		{
		}

		public CheckAuthenticationResponse(bool isAuthenticated)
		{
			IsAuthenticated = isAuthenticated;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The private setter keeps code outside the class from changing the flag after
		/// construction; the serializer can still assign it when reading a body.
		/// </summary>
		[DataMember(Name = "isAuthenticated")]
		public bool IsAuthenticated { get; private set; }

		#endregion
	}

	#endregion

	#region Class: CommitResultResponse

	[DataContract]
	internal class CommitResultResponse : BaseResponse
	{
		#region Properties: Public

		[DataMember(Name = "commitResult")]
		public CommitResult CommitResult
		{
			get; set;
		}

		/// <summary>
		/// Computed from CommitResult on each read, so both keys always agree; Enum.GetName returns
		/// the member name, or null when the value matches no named member, such as an integer cast
		/// outside the defined set.
		/// </summary>
		[DataMember(Name = "commitResultName")]
		public string CommitResultName {
			get {
				return Enum.GetName(CommitResult.GetType(), CommitResult);
			}
			set {
				throw new NotSupportedException();
			}
		}

		#endregion
	}

	#endregion

	#region Class: RepositoriesResponse

	[DataContract]
	internal class RepositoriesResponse : BaseResponse
	{
		#region Constructors: Public

		/// <summary>
		/// DataContractSerializer does not run constructors while reading a body, so this empty
		/// default applies only to instances created in code.
		/// </summary>
		public RepositoriesResponse() : this(System.Linq.Enumerable.Empty<SourceControlDescriptor>())
		{
		}

		public RepositoriesResponse(System.Collections.Generic.IEnumerable<SourceControlDescriptor> sourceControlDescriptors)
		{
			ValidateUtilities.CheckArgumentNull(sourceControlDescriptors, "sourceControlDescriptors");
			// Each descriptor becomes a RepositoryDataContract with Name, Address as text and
			// IsActive; ToArray enumerates the source once here, so later changes to it do not
			// reach the response.
			Repositories = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(sourceControlDescriptors,
				descriptor => new RepositoryDataContract { RepositoryName = descriptor.Name, RepositoryUri = descriptor.Address.ToString(), Active = descriptor.IsActive }));
		}

		#endregion

		#region Properties: Public

		[DataMember(Name = "repositories")]
		public RepositoryDataContract[] Repositories { get; set; }

		#endregion
	}

	#endregion

	#region Class: PackagesResponse

	[DataContract]
	internal class PackagesResponse : BaseResponse
	{
		#region Constructors: Public

		public PackagesResponse() : this(System.Linq.Enumerable.Empty<string>())
		{
		}

		public PackagesResponse(System.Collections.Generic.IEnumerable<string> packages)
		{
			ValidateUtilities.CheckArgumentNull(packages, "packages");
			// ToArray copies the sequence, so a lazy query runs once here and the serialized list
			// stays fixed; an empty input gives an empty array.
			Packages = System.Linq.Enumerable.ToArray(packages);
		}

		#endregion

		#region Properties: Public

		[DataMember(Name = "packages")]
		public string[] Packages { get; set; }

		#endregion
	}

	#endregion

	#region Class: VersionsResponse

	[DataContract]
	internal class VersionsResponse : BaseResponse
	{
		#region Constructors: Public

		public VersionsResponse() : this(System.Linq.Enumerable.Empty<string>())
		{
		}

		public VersionsResponse(System.Collections.Generic.IEnumerable<string> versions)
		{
			ValidateUtilities.CheckArgumentNull(versions, "versions");
			Versions = System.Linq.Enumerable.ToArray(versions);
		}

		#endregion

		#region Properties: Public

		[DataMember(Name = "versions")]
		public string[] Versions { get; set; }

		#endregion
	}

	#endregion

	#region Class: PackageStateResponse

	[DataContract]
	internal class PackageStateResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Both flags default to false, so an unset state serializes as not outdated and no foreign
		/// lock.
		/// </summary>
		[DataMember(Name = "isOutdated")]
		public bool IsOutdated { get; set; }

		[DataMember(Name = "hasForeignLock")]
		public bool HasForeignLock {
			get; set;
		}

		#endregion
	}

	#endregion

	#region Class: RevertElementsDataContract

	/// <summary>
	/// Data contract for element rollback operation.
	/// </summary>
	[DataContract]
	internal class RevertElementsDataContract
	{
		#region Properties: Public

		/// <summary>
		/// Name of the element.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Identifier for the package containing the element.
		/// </summary>
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		/// <summary>
		/// Package name.
		/// </summary>
		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }

		/// <summary>
		/// Type of the workspace item.
		/// </summary>
		[DataMember(Name = "type")]
		public WorkspaceItemType Type { get; set; }

		#endregion
	}

	#endregion
}
