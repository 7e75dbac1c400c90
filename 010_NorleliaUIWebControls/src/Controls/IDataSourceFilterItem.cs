namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;

	#endregion

	#region Interface: IDataSourceFilterItem

	/// <summary>
	/// An item of the filters of a data source: a filter or a group of filters.
	/// </summary>
	public interface IDataSourceFilterItem
	{
		/// <summary>
		/// Gets or sets the identifier of the item.
		/// </summary>
		Guid UId { get; set; }

		/// <summary>
		/// Gets or sets the name of the item.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the item takes part in the query.
		/// </summary>
		bool IsEnabled { get; set; }

		/// <summary>
		/// Gets or sets the group the item belongs to; null for the root group.
		/// </summary>
		DataSourceFilterCollection ParentGroup { get; set; }
	}

	#endregion
}
