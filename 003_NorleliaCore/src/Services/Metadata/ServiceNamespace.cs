namespace Norlelia.Services.Metadata
{
	using System;

	#region Class: ServiceNamespace

	/// <summary>
	/// XML namespace of a service with the prefix its messages use.
	/// </summary>
	public class ServiceNamespace
	{

		#region Properties: Public

		public Guid UId { get; set; }

		public string Name { get; set; }

		public string Prefix { get; set; }

		/// <summary>
		/// Whether it is the namespace of the elements that name none.
		/// </summary>
		public bool IsDefault { get; set; }

		#endregion

	}

	#endregion
}
