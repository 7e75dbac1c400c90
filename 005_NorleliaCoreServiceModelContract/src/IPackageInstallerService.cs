/*
 * Internal REST contract for uploading, installing, backing up and restoring packages, plus
 * downloading a log. Operations returning BaseResponse answer in JSON, while GetLogFile answers
 * with a raw stream.
 */
namespace Norlelia.Core.ServiceModelContract
{
	#region Using Directives

	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	#endregion

	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "PackageInstallerService")]
	internal interface IPackageInstallerService
	{

		#region Methods: Public

		#region Service Operation

		#region UploadPackage

		/// <summary>
		/// A single Stream parameter makes WCF pass the raw request body to the method unparsed.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "UploadPackage", ResponseFormat = WebMessageFormat.Json)]
		BaseResponse UploadPackage(System.IO.Stream packageData);

		#endregion

		#region InstallPackage

		/// <summary>
		/// zipPackageName does not appear in the template, so it is read from the request body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "InstallPackage", ResponseFormat = WebMessageFormat.Json)]
		BaseResponse InstallPackage(string zipPackageName);

		#endregion

		#region GetLogFile

		/// <summary>
		/// Returning a Stream writes the response body as is, with no JSON or XML wrapping.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "GetLogFile")]
		System.IO.Stream GetLogFile();

		#endregion

		#region CreateBackup

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "CreateBackup", ResponseFormat = WebMessageFormat.Json)]
		BaseResponse CreateBackup(string zipPackageName);

		#endregion

		#region RestoreFromBackup

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "RestoreFromBackup", ResponseFormat = WebMessageFormat.Json)]
		BaseResponse RestoreFromBackup();

		#endregion

		#endregion

		#endregion

	}
}
