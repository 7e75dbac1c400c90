namespace Norlelia.Common
{
	using System.Dynamic;
	using System.IO;
	using System.Xml.Linq;

	#region Class: DynamicXml

	/// <summary>
	/// An XML settings file read through <c>dynamic</c>: a member is a child element (made when
	/// missing), an index is an attribute. E.g. <c>config.Login["User"] = "Supervisor"</c> writes
	/// &lt;Login User="Supervisor" /&gt;; <see cref="Save"/> writes the file.
	/// </summary>
	public class DynamicXml : DynamicObject
	{

		#region Constants: Private

		private const string RootElementName = "Settings";

		#endregion

		#region Fields: Private

		private readonly XElement _element;
		private readonly XDocument _document;
		private readonly string _fileName;

		#endregion

		#region Constructors: Private

		private DynamicXml(XElement element, XDocument document, string fileName) {
			_element = element;
			_document = document;
			_fileName = fileName;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Reads the file <paramref name="fileName"/>; a missing or unreadable file gives empty settings.
		/// </summary>
		public DynamicXml(string fileName) {
			_fileName = fileName;
			_document = null;
			if (File.Exists(fileName)) {
				try {
					_document = XDocument.Load(fileName);
				} catch (System.Xml.XmlException) {
					_document = null;
				}
			}
			if (_document?.Root == null) {
				_document = new XDocument(new XElement(RootElementName));
			}
			_element = _document.Root;
		}

		#endregion

		#region Methods: Public

		public override bool TryGetMember(GetMemberBinder binder, out object result) {
			XElement child = _element.Element(binder.Name);
			if (child == null) {
				child = new XElement(binder.Name);
				_element.Add(child);
			}
			result = new DynamicXml(child, _document, _fileName);
			return true;
		}

		public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result) {
			result = _element.Attribute(indexes[0].ToString())?.Value;
			return true;
		}

		public override bool TrySetIndex(SetIndexBinder binder, object[] indexes, object value) {
			_element.SetAttributeValue(indexes[0].ToString(), value?.ToString());
			return true;
		}

		/// <summary>
		/// Writes the settings to the file.
		/// </summary>
		public void Save() {
			string directory = Path.GetDirectoryName(_fileName);
			if (!string.IsNullOrEmpty(directory)) {
				Directory.CreateDirectory(directory);
			}
			_document.Save(_fileName);
		}

		#endregion

	}

	#endregion

}
