namespace Norlelia.Monitoring
{
	using System.Collections.Generic;

	#region Interface: IMetric

	/// <summary>
	/// A measurement sent to the monitoring system: a name, field values and tags.
	/// </summary>
	public interface IMetric
	{
		/// <summary>
		/// Name of the measurement.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Measured values by field name.
		/// </summary>
		IDictionary<string, object> GetFieldValues();

		/// <summary>
		/// Tags of the measurement by name.
		/// </summary>
		IDictionary<string, object> GetTags();
	}

	#endregion
}
