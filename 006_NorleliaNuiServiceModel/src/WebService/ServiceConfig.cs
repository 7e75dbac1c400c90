/*
 * Applies the shared JSON serializer settings through ServiceStackTextHelper.
 */
using Norlelia.Common;

namespace Norlelia.Nui.ServiceModel.WebService
{
	public static class ServiceConfig
	{

		public static void Initialize()
		{
			ServiceStackTextHelper.InitializeJsConfig();
		}

	}
}
