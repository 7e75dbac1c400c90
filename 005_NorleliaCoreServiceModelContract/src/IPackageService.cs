namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Provides methods for package management.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "PackageService")]
	public interface IPackageService
	{

		#region Methods: Public

		/// <summary>
		/// Gets a list of packages in all workspaces.
		/// </summary>
		/// <returns>Response with workspace packages.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetPackages")]
		WorkspacePackagesResponse GetPackages();

		/// <summary>
		/// Gets packages for application.
		/// </summary>
		/// <param name="appId">App identifier.</param>
		/// <returns>Response with workspace packages.</returns>
		[OperationContract]
		[Obsolete("This method is obsolete. Use AppPackagesService.GetApplicationPackages instead.")]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetApplicationPackages")]
		ApplicationPackagesResponse GetApplicationPackages(Guid appId);

		/// <summary>
		/// Creates custom package.
		/// </summary>
		/// <param name="package">Package with json representation.</param>
		/// <returns>Create or update package response.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "CreatePackage")]
		BaseResponse CreatePackage(WorkspacePackageDto package);

		/// <summary>
		/// Starts package hotfix.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "StartPackageHotfix")]
		BaseResponse StartPackageHotfix(PackageHotfixDto package);

		/// <summary>
		/// Finishes package hotfix.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "FinishPackageHotfix")]
		BaseResponse FinishPackageHotfix(PackageHotfixDto package);

		/// <summary>
		/// Gets package properties.
		/// </summary>
		/// <param name="packageUId">The unique identifier of the package.</param>
		/// <returns>Response with package properties.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetPackageProperties")]
		PackagePropertiesResponse GetPackageProperties(Guid packageUId);

		/// <summary>
		/// Saves package properties.
		/// </summary>
		/// <param name="package">Package with json representation.</param>
		/// <returns>Save package properties response.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "SavePackageProperties")]
		SavePackagePropertiesResponse SavePackageProperties(WorkspacePackageDto package);

		/// <summary>
		/// Gets a diagram metadata all packages.
		/// </summary>
		/// <returns>Diagram metadata of all packages.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetDependencyDiagramMetaData")]
		PackageDependenciesResponse GetDependencyDiagramMetaData();

		/// <summary>
		/// Return, if AllowStandaloneAssembly property is enabled for the HomePackage.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetAllowStandaloneAssembly")]
		BoolResponse GetAllowStandaloneAssembly();

		/// <summary>
		/// Deactivates the package.
		/// </summary>
		/// <param name="packageUId">Package identifier for deactivation..</param>
		/// <returns>Response of the package deactivation process.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "DeactivatePackage")]
		BaseResponse DeactivatePackage(Guid packageUId);
		
		/// <summary>
		/// Activates the package.
		/// </summary>
		/// <param name="packageName">Name of the package.</param>
		/// <returns>Response of the package activation process.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "ActivatePackage")]
		PackageActivationResponse ActivatePackage(string packageName);
		
		/// <summary>
		/// Gets packages for adding dependencies.
		/// </summary>
		/// <returns>Response with workspace packages.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "GetPackagesForAddingDependencies")]
		WorkspacePackagesResponse GetPackagesForAddingDependencies();
		#endregion
	}
}
