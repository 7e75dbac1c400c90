namespace Norlelia.Core.DB
{
	#region Using Directives

	using System;

	#endregion

	/// <summary>
	/// Исключение, генерируемое метаданными при ошибках сценария управления БД.
	/// </summary>
	public class DBMetaScriptException : Exception
	{
		/// <summary>
		/// This is the only constructor, so every throw must supply both a message and the
		/// exception that caused it.
		/// </summary>
		public DBMetaScriptException(string message, Exception innerException) : base(message, innerException) { }
	}

}
