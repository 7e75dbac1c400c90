/*
 * Wraps XmlTextWriter and adds a settable output directory that always ends with a path separator.
 */
namespace Norlelia.Common
{
	using System.IO;
	using System.Text;
	using System.Xml;

	/// <summary>
	/// Implements a writer that provides fast, non-cached, 
	/// forward-only access to resource xml data.
	/// </summary>
	public class XmlResourceWriter : XmlTextWriter
    {
		#region Fields: Private

		private string _outputDirectory;
		#endregion

		#region Constructors: Public

		public XmlResourceWriter(TextWriter textWriter) : base(textWriter) { }
		public XmlResourceWriter(Stream stream, Encoding encoding) : base(stream, encoding) { }
		public XmlResourceWriter(string filePath, Encoding encoding) : base(filePath, encoding) { }

		#endregion

		#region Properties: Public

		public string OutputDirectory {
			get { return _outputDirectory; }
			// The platform separator is appended on every set, so "out" becomes "out\" on Windows,
			// and null becomes just the separator.
			set { _outputDirectory = value + Path.DirectorySeparatorChar; }
		}
		#endregion

	}

}
