namespace Norlelia.Core.Entities
{
	using System;
	using System.Data;

	#region Class: EntityAfterLoadEventArgs

	/// <summary>
	/// Data of the event raised after an entity was loaded from a data source.
	/// </summary>
	public class EntityAfterLoadEventArgs : EventArgs
	{

		#region Constructors: Public

		public EntityAfterLoadEventArgs(IDataReader dataSource) {
			DataSource = dataSource;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Reader positioned on the row the entity was loaded from; null when the entity was not
		/// loaded from a reader.
		/// </summary>
		public IDataReader DataSource { get; }

		#endregion

	}

	#endregion

}
