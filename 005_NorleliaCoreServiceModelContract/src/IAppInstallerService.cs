/*
 * Declares the WCF contract that exposes application installation and upkeep as HTTP POST
 * endpoints, each routed under the same name as its operation and answering in JSON. The
 * operations cover several areas. Some read install info. Others download, install, license and
 * uninstall apps. Some move packages between the file system and the database. Others create, run
 * and export apps. The rest act on the host, for example restarting, unloading the app domain or
 * clearing the Redis database. Each operation takes at most one parameter, and most leave
 * BodyStyle at the WebInvoke default of Bare, so that single argument is the whole request body.
 * Adding a second parameter would need a wrapped body style.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// Provides methods for setting up new application
	/// </summary>
	[System.ServiceModel.ServiceContract(Name="AppInstallerService", Namespace="http://Norlelia.WebApp.ServiceModel")]
	public interface IAppInstallerService
	{
			
		/// <summary>
		/// Takes no request body, and the URL comes back inside a UrlBaseResponse rather than as a
		/// plain string.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetAppMetaInfoServiceUrl", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		UrlBaseResponse GetAppMetaInfoServiceUrl();
		
		/// <summary>
		/// With the default Bare body style, the uri string is the entire request body, not a
		/// member of a JSON object.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="DownloadApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse DownloadApp(string uri);
		
		/// <summary>
		/// Takes no input, like UnloadAppDomain and ClearRedisDb below, so it cannot be pointed at
		/// one particular app.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="RestartApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse RestartApp();
		
		/// <summary>
		/// The InstalledAppInfoFromFile object is the bare body, so its members are the top-level
		/// fields of the request.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="InstallAppFromFile", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppInstallerResponse InstallAppFromFile(InstalledAppInfoFromFile appInfo);
		
		/// <summary>
		/// Uses InstalledAppInfo, which GetInstallInfoFromZip also takes, not the
		/// InstalledAppInfoFromFile type used for installing.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="OrderAppLicense", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse OrderAppLicense(InstalledAppInfo appInfo);
		
		/// <summary>
		/// The Guid itself is the bare body. GetInstallInfoBasedOnAppId, by contrast, receives an
		/// app id as a string.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="UninstallApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse UninstallApp(System.Guid appId);
		
		/// <summary>
		/// Identifies the package by name, whereas the other package operations in these contracts
		/// use Guids or request objects.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="DeletePackage", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse DeletePackage(string packageName);
		
		/// <summary>
		/// The flag is wrapped in a BoolResponse instead of being returned as a raw bool.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetIsDemoMode", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BoolResponse GetIsDemoMode();
		
		/// <summary>
		/// The ExecuteLibraryInfo object forms the whole request body, since the body style is left
		/// at Bare.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="ExecuteScript", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse ExecuteScript(ExecuteLibraryInfo info);
		
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="UnloadAppDomain", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse UnloadAppDomain();
		
		/// <summary>
		/// The package names arrive as the bare body, so a JSON caller sends a plain array of
		/// strings. LoadPackagesToDB below takes the same shape and returns the same result type.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="LoadPackagesToFileSystem", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		SynchronizationResultResponse LoadPackagesToFileSystem(IList<string> packageNames);
		
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="LoadPackagesToDB", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		SynchronizationResultResponse LoadPackagesToDB(IList<string> packageNames);
		
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="ClearRedisDb", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		BaseResponse ClearRedisDb();
		
		/// <summary>
		/// CreateApp and RunApp state RequestFormat Json and Bare explicitly, where most other
		/// members here rely on the defaults. The NewAppInfo object is the entire body.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="CreateApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		CreateAppResponse CreateApp(NewAppInfo newAppInfo);
		
		/// <summary>
		/// RunApp takes the same BaseAppRequest type as ExportApp.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="RunApp", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		RunAppResponse RunApp(BaseAppRequest runAppRequest);
		
		/// <summary>
		/// This method is obsolete. Use <see cref="ApplicationPackagesService.GetAppCurrentPackage(BaseAppRequest)"/> instead. </summary> 
		[Obsolete("This method is obsolete. Use ApplicationPackagesService.GetAppCurrentPackage instead.")]
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetAppCurrentPackage", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppPackageResponse GetAppCurrentPackage(BaseAppRequest appCurrentPackageRequest);
		
		/// <summary>
		/// This method is obsolete. Use <see cref="ApplicationPackagesService.GetDesignPackageUId(DesignPackageRequest)"/> instead. </summary>
		[Obsolete("This method is obsolete. Use ApplicationPackagesService.GetDesignPackageUId instead.")]
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetDesignPackageUId", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		AppPackageResponse GetDesignPackageUId(DesignPackageRequest designPackageRequest);
		
		/// <summary>
		/// Returns a raw Stream, so the service writes the stream out as the response body
		/// unchanged. For that reason only RequestFormat is set here and no ResponseFormat is
		/// given.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="ExportApp", RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		Stream ExportApp(BaseAppRequest exportAppRequest);
		
		/// <summary>
		/// This method is obsolete. Use <see cref="ApplicationPackagesService.GetAppNamesByPackageUId(Guid)"/> instead. </summary>
		[Obsolete("This method is obsolete. Use ApplicationPackagesService.GetAppNamesByPackageUId instead.")]
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetAppNamesByPackageUId", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppNamesByPackageResponse GetAppNamesByPackageUId(System.Guid packageUId);
		
		/// <summary>
		/// Validate app for correctness of names in manifest to do installation process faster. </summary>
		/// <param name="appValidationInfos">
		/// Information for app validation.</param>
		/// <returns>
		/// Validation information of incorrect app.</returns>
		[Obsolete("8.3.1 | Method is not in use and will be removed in upcoming releases. Use AppInstallInfoResponse GetInstallInfoFromDescriptors(ApplicationDescriptorInfoRequest applicationDescriptorInfoRequest) instead")]
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="Validate", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare)]
		ApplicationValidationInfoResponse Validate(ApplicationValidationInfo[] appValidationInfos);
		
		/// <summary>
		/// The result comes back as an AppInstallInfoResponse, the same type the two operations
		/// below return.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetInstallInfoFromZip", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppInstallInfoResponse GetInstallInfoFromZip(InstalledAppInfo appInfo);
		
		/// <summary>
		/// Gives the same AppInstallInfoResponse as GetInstallInfoFromZip, but takes its input from
		/// an ApplicationDescriptorInfoRequest.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetInstallInfoFromDescriptors", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppInstallInfoResponse GetInstallInfoFromDescriptors(ApplicationDescriptorInfoRequest applicationDescriptorInfoRequest);
		
		/// <summary>
		/// Here the app id is a string in a JSON request, while UninstallApp takes the id as a
		/// Guid.
		/// </summary>
		[System.ServiceModel.OperationContract]
		[System.ServiceModel.Web.WebInvoke(Method="POST", UriTemplate="GetInstallInfoBasedOnAppId", ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
		AppInstallInfoResponse GetInstallInfoBasedOnAppId(string appId);
	}
}
