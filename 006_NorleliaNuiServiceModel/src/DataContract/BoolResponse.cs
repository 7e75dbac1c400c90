/*
 * Empty obsolete subclass of the core BoolResponse; using this name draws a compiler warning that
 * points to the core type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;
	using Nui.ServiceModel.DataContract.JsonConverters;
	using Core.Process;
	using Norlelia.Core.ServiceModelContract;

	[Obsolete("7.12.3 | Use Norlelia.Core.ServiceModelContract.BoolResponse instead")]
	[DataContract]
	public class BoolResponse : Core.ServiceModelContract.BoolResponse
	{
	}
}
