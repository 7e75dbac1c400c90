namespace Norlelia.UI.WebControls.Controls
{
	#region Class: DataSourceEventArgs

	/// <summary>
	/// Provides data for the possible event that is raised by DataSource.
	/// </summary>
	public class DataSourceEventArgs : System.ComponentModel.CancelEventArgs
	{
		
		#region Constructors: Public
		
		/// <summary>
		///  Creates an instance of DataSourceEventArgs.
		/// </summary>
		public DataSourceEventArgs()
		{
		}
		
		#endregion
		
		
		#region Fields: Private
		
		/// <summary>
		/// A read-only DataSourceEventArgs object representing an empty event argument.
		/// </summary>
		private static readonly DataSourceEventArgs _empty;
	
		#endregion
        
		
		#region Constructors: Static
		
		/// <summary>
		/// The runtime runs this once, before Empty is first read, so the shared instance is built
		/// exactly once, even with concurrent first access.
		/// </summary>
		static DataSourceEventArgs()
		{
			// Built with the parameterless constructor, so Cancel and IsHandled start false,
			// ActiveRowPrimaryColumnValue is Guid.Empty, and Request, SelectQuery, Row and
			// Exception are null.
			_empty = new DataSourceEventArgs();
		}
		
		#endregion
		
		
		#region Properties: Public

		/// <summary>
		/// A read-only DataSourceEventArgs object representing an empty event argument.
		/// </summary>
		public static DataSourceEventArgs Empty
		{
			get
			{
				// Every caller gets a new instance in the same empty state, so a value set on it
				// by one handler, including Cancel and IsHandled, is not seen by later callers.
				return new DataSourceEventArgs();
			}
		}

		/// <summary>
		/// Gets or sets request to the DataSource object.
		/// </summary>
		/// <value>Contains object of request to the DataSource object.</value>
		public Controls.DataSourceRequest Request { get; set; }

		/// <summary>
		/// Gets or sets request Select which basing on was selected data from database in DataSource object.
		/// </summary>
		/// <value>Contains object of request Select which basing on was selected data from database in DataSource object.</value>
		public Norlelia.Core.DB.Select SelectQuery { get; set; }

		/// <summary>
		/// Gets or sets changed Entity.
		/// </summary>
		/// <value>Contains changed Entity.</value>
		public Core.Entities.Entity Row { get; set; }

		/// <summary>
		/// Gets or sets Guid changed Entity.
		/// </summary>
		/// <value>Contains Guid changed Entity.</value>
		public System.Guid ActiveRowPrimaryColumnValue { get; set; }

		/// <summary>
		/// Gets or sets Exception caused in error during fetching.
		/// </summary>
		/// <value>Contains exception caused in error during fetching.</value>
		public System.Exception Exception { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DataSourceEventArgs"/> event handled.
		/// </summary>
		/// <value><c>true</c> if is handled; otherwise, <c>false</c>.</value>
		public bool IsHandled { get; set; }
		
		#endregion
	}
	
	#endregion
}
