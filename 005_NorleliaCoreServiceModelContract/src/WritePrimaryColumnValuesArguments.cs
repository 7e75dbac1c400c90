namespace Norlelia.Core.ServiceModelContract
{

	#region Using directives

	using System.Threading;
	using Norlelia.File.Abstractions;

	#endregion

	#region Class: WritePrimaryColumnValuesArguments

	/// <summary>
	/// Arguments for write primary column values to file.
	/// </summary>
	public class WritePrimaryColumnValuesArguments
	{
		
		#region Properties: Public

		/// <summary>
		/// File for writes.
		/// </summary>
		public IFile File {
			// Target of the export; it carries no DataMember and is filled in code, not read from
			// a request.
			get; set;
		}

		/// <summary>
		/// Base contract query. <seealso cref="DataContractQuery"/>
		/// </summary>
		public DataContractQuery DataContractQuery {
			// Query whose primary column values are written to the file.
			get; set;
		}

		/// <summary>
		/// Cancellation token.
		/// </summary>
		public CancellationToken CancellationToken { get; set; }

		/// <summary>
		/// Count of records read from database by one operation.
		/// </summary>
		public int ChunkSize { get; set; }

		/// <summary>
		/// Maximum file size. File export faults, when value is less than file actual size.
		/// If value equals <code>-1</code> then method does not interrupts execution. 
		/// </summary>
		public int MaximumFileSize { get; set; }
		
		#endregion
		
	}

	#endregion

	#region Class: WritePrimaryColumnValuesResult

	/// <summary>
	/// Represents result of writing primary column values.
	/// </summary>
	public class WritePrimaryColumnValuesResult
	{

		#region Properties: Public

		/// <summary>
		/// Count of written values.
		/// </summary>
		public int WrittenValues { get; set; }

		/// <summary>
		/// Primary values equals in query result and written values in output file.
		/// </summary>
		public bool IsAllValuesProcessed { get; set; }

		#endregion

	}

	#endregion
}
