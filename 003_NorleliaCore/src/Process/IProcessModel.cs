namespace Norlelia.Core.Process
{
	using System;

	/// <summary>
	/// Represents process model.
	/// Performs execute methods by name.
	/// </summary>
	public interface IProcessModel
	{
		/// <summary>
		/// Gets <see cref="Func{ProcessExecutingContext, bool}" /> method for script tasks
		/// by <paramref name="methodName" /> specified name.
		/// </summary>
		/// <param name="methodName">The name of method that has to be executed.</param>
		/// <returns>Method to execute. Method should have <see cref="ProcessExecutingContext"/> type as an argument.</returns>
		Func<ProcessExecutingContext, bool> GetScriptTaskMethod(string methodName);
	}
}
