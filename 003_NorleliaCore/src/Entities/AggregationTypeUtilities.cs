namespace Norlelia.Core.Entities
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: AggregationTypeUtilities

	/// <summary>
	/// Conversions of <see cref="AggregationType"/>.
	/// </summary>
	public static class AggregationTypeUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Returns the <see cref="AggregationTypeStrict"/> of the same name.
		/// </summary>
		public static AggregationTypeStrict ToStrict(this AggregationType aggregationType) {
			return (AggregationTypeStrict)Enum.Parse(typeof(AggregationTypeStrict), aggregationType.ToString());
		}

		#endregion

	}

	#endregion

}
