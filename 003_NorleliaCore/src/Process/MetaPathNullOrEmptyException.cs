namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Runtime.Serialization;

	#endregion

	#region Class: MetaPathNullOrEmptyException

	/// <summary>
	/// Thrown when a parameter of a process element that must refer to another parameter has no
	/// meta path.
	/// </summary>
	[Serializable]
	public class MetaPathNullOrEmptyException : Exception
	{

		#region Constructors: Protected

		protected MetaPathNullOrEmptyException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

		#endregion

		#region Constructors: Public

		public MetaPathNullOrEmptyException(string parameterCaption, string elementName)
			: base(string.Format("The parameter \"{0}\" of the element \"{1}\" has no meta path.", parameterCaption,
				elementName)) {
			ParameterCaption = parameterCaption;
			ElementName = elementName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Caption of the parameter.
		/// </summary>
		public string ParameterCaption { get; private set; }

		/// <summary>
		/// Name of the element of the parameter.
		/// </summary>
		public string ElementName { get; private set; }

		#endregion

	}

	#endregion

}
