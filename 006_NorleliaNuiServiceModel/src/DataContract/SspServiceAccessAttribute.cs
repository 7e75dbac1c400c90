/*
 * Attribute that names a service method on query types; SspPrefix holds a fixed path prefix.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using Core;

	internal class SspServiceAccessAttribute : Attribute
	{
		internal const string SspPrefix = "/ssp/json/SyncReply/";

		public SspServiceAccessAttribute(string serviceMethodName){}
	}
}
