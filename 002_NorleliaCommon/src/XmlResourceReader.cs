namespace Norlelia.Common
{
	using System.IO;
	using System.Xml;

	/// <summary>
	/// Implements a reader that provides fast access to resource xml-data.
	/// </summary>
	public class XmlResourceReader : XmlTextReader
    {
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the XmlResourceReader class with the specified stream.
		/// </summary>
		public XmlResourceReader(Stream source) : base(source) { }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the resources directory.
		/// </summary>
		public string ResourcesDirectory { get; set; }

		#endregion

	}

}
