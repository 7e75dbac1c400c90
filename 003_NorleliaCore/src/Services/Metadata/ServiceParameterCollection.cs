namespace Norlelia.Services.Metadata
{
	using System.Collections.Generic;

	#region Class: ServiceParameterCollection

	/// <summary>
	/// Parameters of a service method request or response, or the item properties of a parameter.
	/// </summary>
	public class ServiceParameterCollection : List<ServiceParameter>
	{
	}

	#endregion
}
