namespace Norlelia.Services.Metadata
{
	#region Class: ServiceParameterValue

	/// <summary>
	/// Value of a service parameter and the source it comes from.
	/// </summary>
	public class ServiceParameterValue
	{

		#region Properties: Public

		public ServiceParameterValueSource Source { get; set; }

		public string Value { get; set; }

		#endregion

	}

	#endregion
}
