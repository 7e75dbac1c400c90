// Stand-in for Microsoft.Office.Interop.Word.Application, Documents, Window and UndoRecord (Word object model):
// the host's open documents, the active one, its window and selection.
namespace Microsoft.Office.Interop.Word
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Microsoft.Office.Core;

	public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document doc);

	public delegate void ApplicationEvents4_DocumentChangeEventHandler();

	/// <summary>
	/// A document window.
	/// </summary>
	public class Window
	{
		internal Window(Document document) {
			Document = document;
		}

		public Document Document { get; private set; }
	}

	/// <summary>
	/// Groups edits into one undo step.
	/// </summary>
	public class UndoRecord
	{
		public bool IsRecordingCustomRecord { get; private set; }

		public string CustomRecordName { get; private set; }

		public void StartCustomRecord(string name = "") {
			IsRecordingCustomRecord = true;
			CustomRecordName = name;
		}

		public void EndCustomRecord() {
			IsRecordingCustomRecord = false;
		}
	}

	/// <summary>
	/// The open documents.
	/// </summary>
	public class Documents : IEnumerable
	{
		private readonly Application _application;
		private readonly List<Document> _documents = new List<Document>();
		private int _newDocumentNumber;

		internal Documents(Application application) {
			_application = application;
		}

		public int Count {
			get { return _documents.Count; }
		}

		public Document this[int index] {
			get { return _documents[index - 1]; }
		}

		/// <summary>
		/// Creates an empty document (saved under the temp folder) and makes it active.
		/// </summary>
		public Document Add() {
			_newDocumentNumber++;
			string fullName = Path.Combine(Path.GetTempPath(), "Document" + _newDocumentNumber + ".docx");
			var document = new Document(_application, fullName);
			_documents.Add(document);
			_application.ActivateDocument(document);
			return document;
		}

		/// <summary>
		/// Opens a file and makes it active; a text file's content becomes the document text.
		/// </summary>
		public Document Open(object fileName) {
			string path = Path.GetFullPath(fileName.ToString());
			var document = new Document(_application, path);
			byte[] data = File.ReadAllBytes(path);
			bool isPackage = data.Length > 1 && data[0] == 'P' && data[1] == 'K';
			document.Load(isPackage ? string.Empty : Encoding.UTF8.GetString(data));
			document.Saved = true;
			_documents.Add(document);
			_application.ActivateDocument(document);
			_application.RaiseDocumentOpen(document);
			return document;
		}

		public Document Open(ref object fileName, ref object confirmConversions, ref object readOnly,
				ref object addToRecentFiles, ref object passwordDocument, ref object passwordTemplate, ref object revert,
				ref object writePasswordDocument, ref object writePasswordTemplate, ref object format,
				ref object encoding, ref object visible, ref object openAndRepair, ref object documentDirection,
				ref object noEncodingDialog) {
			return Open(fileName);
		}

		public IEnumerator GetEnumerator() {
			return _documents.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// The Word host: its documents, the active document, window and selection.
	/// </summary>
	public class Application
	{
		private readonly Dictionary<Document, Window> _windows = new Dictionary<Document, Window>();

		public Application() {
			Documents = new Documents(this);
			Selection = new Selection();
			UndoRecord = new UndoRecord();
			Language = MsoLanguageID.msoLanguageIDEnglishUS;
			Version = "16.0";
		}

		public Documents Documents { get; private set; }

		public Document ActiveDocument { get; private set; }

		public Window ActiveWindow {
			get { return ActiveDocument == null ? null : _windows[ActiveDocument]; }
		}

		public Selection Selection { get; private set; }

		public UndoRecord UndoRecord { get; private set; }

		public MsoLanguageID Language { get; set; }

		/// <summary>
		/// The host's version number, e.g. "16.0".
		/// </summary>
		public string Version { get; set; }

		public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;

		public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;

		internal void ActivateDocument(Document document) {
			if (!_windows.ContainsKey(document)) {
				_windows[document] = new Window(document);
			}
			ActiveDocument = document;
			int end = Math.Max(0, document.Content.End - 1);
			Selection.SetRange(document, end, end);
			if (DocumentChange != null) {
				DocumentChange();
			}
		}

		internal void RaiseDocumentOpen(Document document) {
			if (DocumentOpen != null) {
				DocumentOpen(document);
			}
		}
	}
}
