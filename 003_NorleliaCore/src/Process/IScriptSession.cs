namespace Norlelia.Core.Process
{
	using System;

	/// <summary>
	/// Represents scrit session.
	/// </summary>
	public interface IScriptSession : IDisposable
	{
		/// <summary>
		/// Executes program in session.
		/// </summary>
		/// <typeparam name="T">Return type.</typeparam>
		/// <param name="expression">Program expression.</param>
		/// <returns>Execution result.</returns>
		T Eval<T>(string expression);

		/// <summary>
		/// Executes non generic program in session.
		/// </summary>
		/// <param name="expression">Program expression.</param>
		/// <param name="resultType">Program execution result type.</param>
		/// <returns>Execution result.</returns>
		object Eval(string expression, Type resultType = null);

		/// <summary>
		/// Sets script variable.
		/// </summary>
		/// <param name="name">Variable name.</param>
		/// <param name="value">Variable value.</param>
		void SetVariable(string name, object value);

		/// <summary>
		/// Sets script variable.
		/// </summary>
		/// <param name="name">Variable name.</param>
		/// <param name="value">Variable value.</param>
		/// <param name="type">Variable .NET type.</param>
		void SetVariable(string name, object value, Type type);

		/// <summary>
		/// Adds specified type as reference to session.
		/// </summary>
		/// <param name="type">Assembly type.</param>
		void AddReference(Type type);

		/// <summary>
		/// Performs validation of program for specified return type.
		/// </summary>
		/// <param name="expression">Program expression.</param>
		/// <param name="resultType">Program validation result type.</param>
		void Validate(string expression, Type resultType);
	}
}
