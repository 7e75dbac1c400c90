namespace Norlelia.Core.Applications.Abstractions.Sellezon
{
	#region Class: AppSellezonResult

	/// <summary>
	/// Result of creating an application.
	/// </summary>
	public class AppSellezonResult
	{
		/// <summary>
		/// Error text; empty when the application was created.
		/// </summary>
		public string ErrorMessage { get; set; }
	}

	#endregion
}
