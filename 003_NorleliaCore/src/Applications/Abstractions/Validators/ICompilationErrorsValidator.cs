namespace Norlelia.Core.Applications.Abstractions.Validators
{
	#region Interface: ICompilationErrorsValidator

	/// <summary>
	/// Checks that the configuration compiles before an application is installed.
	/// </summary>
	public interface ICompilationErrorsValidator
	{
		/// <summary>
		/// Throws when the configuration has compilation errors.
		/// </summary>
		void ValidateNoCompilationErrors();
	}

	#endregion
}
