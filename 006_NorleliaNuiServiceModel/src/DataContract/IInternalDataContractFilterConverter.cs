namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;

	#region Interface: IInternalDataContractFilterConverter

	/// <summary>
	/// Reads the columns that saved data contract filters refer to.
	/// </summary>
	internal interface IInternalDataContractFilterConverter
	{
		/// <summary>
		/// Unique ids of the columns that <paramref name="serializedFilters"/> refer to.
		/// </summary>
		IList<Guid> GetColumnsUIds(string serializedFilters);
	}

	#endregion
}
