namespace Norlelia.Tools.Common
{
	using System;
	using Norlelia.Common;

	#region Class: CommandLineParameterNullOrEmptyException

	/// <summary>
	/// Исключение, возникающее, когда обязательный параметр командной строки не задан или пуст.
	/// </summary>
	[Serializable]
	public class CommandLineParameterNullOrEmptyException : ArgumentNullOrEmptyException
	{

		#region Constructors: Public

		/// <summary>
		/// Создает исключение для параметра <paramref name="parameterName"/>.
		/// </summary>
		public CommandLineParameterNullOrEmptyException(string parameterName)
			: base(parameterName) {
			ParameterName = parameterName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Имя параметра командной строки.
		/// </summary>
		public string ParameterName { get; private set; }

		#endregion

	}

	#endregion

}
