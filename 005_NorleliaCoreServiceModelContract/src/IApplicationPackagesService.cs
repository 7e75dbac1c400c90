/*
 * Declares the WCF contract for managing the packages that belong to an application, exposed as
 * JSON POST endpoints named after each operation. It lets a caller exclude a package from an app,
 * create a new package in an app, and list and add existing packages. It also sets or reads an
 * app's current package, checks whether the main package is editable, and looks up apps by package
 * or packages by app. GetAppCurrentPackage, GetDesignPackageUId and GetAppNamesByPackageUId keep
 * the same signatures and response types as the members of the same names on AppInstallerService.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Service for managing application packages.
	/// </summary>
	[ServiceContract(Name="ApplicationPackagesService", Namespace="http://Norlelia.WebApp.ServiceModel")]
	public interface IApplicationPackagesService
	{
			
		/// <summary>
		/// The ExcludePackageFromAppRequest object is the bare body. Only a BaseResponse comes
		/// back, with no package data.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="ExcludePackageFromApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		BaseResponse ExcludePackageFromApp(ExcludePackageFromAppRequest excludePackageFromAppRequest);
		
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="CreatePackageInApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		CreatePackageInAppResponse CreatePackageInApp(CreatePackageInAppRequest createPackageInAppRequest);
		
		/// <summary>
		/// GetExistingPackagesForAddingInApp and AddExistingPackagesToApp below both take an
		/// AddExistingPackagesInAppRequest. A caller can therefore send the same request object
		/// first to list the candidates and then to add them.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="GetExistingPackagesForAddingInApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		ExistingPackagesForAppResponse GetExistingPackagesForAddingInApp(AddExistingPackagesInAppRequest addExistingPackagesInAppRequest);
		
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="AddExistingPackagesToApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AddExistingPackagesInAppResponse AddExistingPackagesToApp(AddExistingPackagesInAppRequest addExistingPackagesInAppRequest);
		
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="SetAppCurrentPackage", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse SetAppCurrentPackage(SetCurrentPackageInAppRequest setCurrentPackageInAppRequest);
		
		/// <summary>
		/// Returns a plain bool, so the JSON response body is a bare true or false rather than a
		/// response object. The parameter is an ApplicationPackageEditableRequest object, even
		/// though it is named like an id.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="IsApplicationMainPackageEditable", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		bool IsApplicationMainPackageEditable(ApplicationPackageEditableRequest applicationId);
		
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="GetAppCurrentPackage", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppPackageResponse GetAppCurrentPackage(BaseAppRequest appCurrentPackageRequest);
		
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="GetDesignPackageUId", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		AppPackageResponse GetDesignPackageUId(DesignPackageRequest designPackageRequest);
		
		/// <summary>
		/// The Guid is the request body, and the result lists application names rather than ids.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="GetAppNamesByPackageUId", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppNamesByPackageResponse GetAppNamesByPackageUId(Guid packageUId);
		
		/// <summary>
		/// Looks up packages by the app's Guid, which is the inverse of GetAppNamesByPackageUId.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", UriTemplate="GetApplicationPackages", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		ApplicationPackagesResponse GetApplicationPackages(System.Guid appId);
	}
}
