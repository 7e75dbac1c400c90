namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	#endregion

	#region Class: ValidateExpressionException

	/// <summary>
	/// Thrown when a formula does not compile or does not give a value of the expected type.
	/// </summary>
	[Serializable]
	public class ValidateExpressionException : Exception
	{

		#region Constructors: Protected

		protected ValidateExpressionException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion

		#region Constructors: Public

		public ValidateExpressionException(string expression, string message) : base(message) {
			Expression = expression;
		}

		public ValidateExpressionException(string expression, string message, Exception innerException)
			: base(message, innerException) {
			Expression = expression;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The formula that is not valid.
		/// </summary>
		public string Expression { get; private set; }

		#endregion

	}

	#endregion

}
