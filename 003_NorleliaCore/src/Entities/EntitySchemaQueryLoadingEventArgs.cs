namespace Norlelia.Core.Entities
{
	using System;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaQueryLoadingEventArgs

	/// <summary>
	/// Data of the event raised before the select of a query is executed; a handler may replace the
	/// select.
	/// </summary>
	public class EntitySchemaQueryLoadingEventArgs : EventArgs
	{

		#region Constructors: Public

		public EntitySchemaQueryLoadingEventArgs(Select selectQuery) {
			SelectQuery = selectQuery;
		}

		#endregion

		#region Properties: Public

		public Select SelectQuery { get; set; }

		#endregion

	}

	#endregion

}
