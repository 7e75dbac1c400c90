/*
 * Declares an assembly-internal contract whose two calls both take a customer id.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.IO;

	interface IWebLicRequest
	{
		AddTrialLicenseResult AddTrialLicense(string customerId, string appCode);

		Stream GetLicResponse(string customerId, string version);
	}
}
