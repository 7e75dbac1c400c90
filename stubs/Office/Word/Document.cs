// Stand-in for Microsoft.Office.Interop.Word (Word object model): a document kept in memory as text, with its
// merge fields, tables, pictures and custom properties, and the members the Word add-in calls.
// Positions count characters of the text; ranges move as text is inserted before them.
namespace Microsoft.Office.Interop.Word
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Microsoft.Office.Core;

	/// <summary>
	/// An open document.
	/// </summary>
	public class Document
	{
		private readonly StringBuilder _text = new StringBuilder("\r");
		private readonly List<Range> _anchors = new List<Range>();
		private readonly DocumentProperties _customDocumentProperties = new DocumentProperties();

		internal Document(Application application, string fullName) {
			Application = application;
			FullName = fullName;
			Fields = new Fields(this);
			Tables = new Tables(this);
			Shapes = new Shapes(this);
			InlineShapes = new InlineShapes(this);
			Saved = true;
		}

		public Application Application { get; private set; }

		public string FullName { get; private set; }

		public string Name {
			get { return Path.GetFileName(FullName); }
		}

		public bool Saved { get; set; }

		/// <summary>
		/// The custom properties, as the host hands them: an object to cast to <see cref="DocumentProperties"/>.
		/// </summary>
		public object CustomDocumentProperties {
			get { return _customDocumentProperties; }
		}

		public Fields Fields { get; private set; }

		public Tables Tables { get; private set; }

		public Shapes Shapes { get; private set; }

		public InlineShapes InlineShapes { get; private set; }

		/// <summary>
		/// The whole text, ending with the final paragraph mark.
		/// </summary>
		public Range Content {
			get { return Range(0, _text.Length); }
		}

		internal string Text {
			get { return _text.ToString(); }
		}

		public Range Range(object start = null, object end = null) {
			int startPosition = start is int ? (int)start : 0;
			int endPosition = end is int ? (int)end : _text.Length;
			return new Range(this, startPosition, endPosition);
		}

		/// <summary>
		/// Writes the text to FullName and marks the document saved.
		/// </summary>
		public void Save() {
			File.WriteAllText(FullName, _text.ToString(), Encoding.UTF8);
			Saved = true;
		}

		public void Activate() {
			Application.ActivateDocument(this);
		}

		internal void Load(string text) {
			_text.Clear();
			_text.Append(text);
			if (_text.Length == 0 || _text[_text.Length - 1] != '\r') {
				_text.Append('\r');
			}
		}

		internal void Track(Range range) {
			_anchors.Add(range);
		}

		internal string GetText(int start, int end) {
			start = Math.Max(0, Math.Min(start, _text.Length));
			end = Math.Max(start, Math.Min(end, _text.Length));
			return _text.ToString(start, end - start);
		}

		/// <summary>
		/// Inserts text; ranges at or after the position move, the target range grows over the text.
		/// </summary>
		internal void Insert(int position, string text, Range target) {
			position = Math.Max(0, Math.Min(position, _text.Length));
			_text.Insert(position, text);
			foreach (Range range in _anchors) {
				if (range == target) {
					continue;
				}
				bool collapsed = range.StartPosition == range.EndPosition;
				if (range.StartPosition > position || (range.StartPosition == position && !range.StickyStart)) {
					range.StartPosition += text.Length;
				}
				if (range.EndPosition > position || (collapsed && range.EndPosition == position)) {
					range.EndPosition += text.Length;
				}
			}
			if (target != null) {
				target.StartPosition = position;
				target.EndPosition = position + text.Length;
			}
			Saved = false;
		}

		internal void Delete(int start, int end, Range target) {
			start = Math.Max(0, Math.Min(start, _text.Length));
			end = Math.Max(start, Math.Min(end, _text.Length));
			int length = end - start;
			if (length == 0) {
				return;
			}
			_text.Remove(start, length);
			foreach (Range range in _anchors) {
				if (range == target) {
					continue;
				}
				range.StartPosition = Shift(range.StartPosition, start, end);
				range.EndPosition = Shift(range.EndPosition, start, end);
			}
			Saved = false;
		}

		private static int Shift(int position, int start, int end) {
			if (position >= end) {
				return position - (end - start);
			}
			return position > start ? start : position;
		}
	}

	/// <summary>
	/// A stretch of a document's text.
	/// </summary>
	public class Range
	{
		private readonly Document _document;

		internal Range(Document document, int start, int end) {
			_document = document;
			StartPosition = start;
			EndPosition = end;
			ParagraphFormat = new ParagraphFormat();
			document.Track(this);
		}

		internal int StartPosition { get; set; }

		/// <summary>
		/// Text inserted right at the start goes into the range (a table cell) rather than before it.
		/// </summary>
		internal bool StickyStart { get; set; }

		internal int EndPosition { get; set; }

		public Document Document {
			get { return _document; }
		}

		public int Start {
			get { return StartPosition; }
			set { StartPosition = value; }
		}

		public int End {
			get { return EndPosition; }
			set { EndPosition = value; }
		}

		/// <summary>
		/// The text of the range; setting it replaces the text (a table cell keeps its end-of-cell mark).
		/// </summary>
		public string Text {
			get { return _document.GetText(StartPosition, EndPosition); }
			set {
				int end = EndPosition;
				bool keepsEndOfCell = end > StartPosition && _document.GetText(end - 1, end) == Table.EndOfCell;
				if (keepsEndOfCell) {
					end--;
				}
				int start = StartPosition;
				_document.Delete(start, end, this);
				_document.Insert(start, value ?? string.Empty, this);
				if (keepsEndOfCell) {
					EndPosition++;
				}
			}
		}

		public Fields Fields {
			get { return _document.Fields; }
		}

		public InlineShapes InlineShapes {
			get { return new InlineShapes(_document, this); }
		}

		public ParagraphFormat ParagraphFormat { get; private set; }

		/// <summary>
		/// Makes this range the selection.
		/// </summary>
		public void Select() {
			_document.Application.Selection.SetRange(_document, StartPosition, EndPosition);
		}

		/// <summary>
		/// Goes to the next item of the given kind; the stand-in returns the range itself.
		/// </summary>
		public Range GoTo(object what = null, object which = null, object count = null, object name = null) {
			return this;
		}
	}

	/// <summary>
	/// Paragraph settings of a range.
	/// </summary>
	public class ParagraphFormat
	{
		public WdParagraphAlignment Alignment { get; set; }
	}

	/// <summary>
	/// The insertion point or selected text of the active document.
	/// </summary>
	public class Selection
	{
		private Range _range;

		internal void SetRange(Document document, int start, int end) {
			_range = document.Range(start, end);
		}

		public Document Document {
			get { return _range == null ? null : _range.Document; }
		}

		public int Start {
			get { return _range == null ? 0 : _range.Start; }
		}

		public int End {
			get { return _range == null ? 0 : _range.End; }
		}

		/// <summary>
		/// A range over the selection; it does not follow the selection afterwards.
		/// </summary>
		public Range Range {
			get { return _range == null ? null : _range.Document.Range(_range.Start, _range.End); }
		}

		/// <summary>
		/// Replaces the selection with the text and puts the insertion point after it.
		/// </summary>
		public void TypeText(string text) {
			Document document = _range.Document;
			int start = _range.Start;
			document.Delete(start, _range.End, _range);
			document.Insert(start, text, _range);
			_range.StartPosition = _range.EndPosition;
		}
	}

	/// <summary>
	/// A merge field: its code and the place of its result in the text.
	/// </summary>
	public class Field
	{
		internal Field(WdFieldType type, string text, Range result) {
			Type = type;
			Text = text;
			Result = result;
		}

		public WdFieldType Type { get; private set; }

		/// <summary>
		/// The field's argument, e.g. the merge field name.
		/// </summary>
		public string Text { get; private set; }

		public Range Result { get; private set; }

		public string Code {
			get { return (Type == WdFieldType.wdFieldMergeField ? "MERGEFIELD " : string.Empty) + Text; }
		}
	}

	/// <summary>
	/// The fields of a document.
	/// </summary>
	public class Fields : IEnumerable
	{
		private readonly Document _document;
		private readonly List<Field> _fields = new List<Field>();

		internal Fields(Document document) {
			_document = document;
		}

		public int Count {
			get { return _fields.Count; }
		}

		public Field this[int index] {
			get { return _fields[index - 1]; }
		}

		/// <summary>
		/// Replaces the range with a field; its result shows as «Text».
		/// </summary>
		public Field Add(Range range, ref object type, ref object text, ref object preserveFormatting) {
			var fieldType = type is WdFieldType ? (WdFieldType)type : WdFieldType.wdFieldEmpty;
			string fieldText = text == null ? string.Empty : text.ToString();
			var result = _document.Range(range.Start, range.End);
			_document.Delete(range.Start, range.End, result);
			_document.Insert(result.Start, "«" + fieldText.Trim('"') + "»", result);
			var field = new Field(fieldType, fieldText, result);
			_fields.Add(field);
			return field;
		}

		public IEnumerator GetEnumerator() {
			return _fields.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// Border settings of a table.
	/// </summary>
	public class Borders
	{
		public WdLineStyle OutsideLineStyle { get; set; }

		public WdLineStyle InsideLineStyle { get; set; }
	}

	/// <summary>
	/// A table cell.
	/// </summary>
	public class Cell
	{
		internal Cell(Range range) {
			Range = range;
		}

		/// <summary>
		/// The cell's text with its end-of-cell mark.
		/// </summary>
		public Range Range { get; private set; }
	}

	/// <summary>
	/// A table: its cells lie in the document text, each closed by an end-of-cell mark.
	/// </summary>
	public class Table
	{
		internal const string EndOfCell = "\a";
		private readonly Cell[,] _cells;
		private readonly Document _document;
		private readonly Range _start;

		internal Table(Document document, int position, int rows, int columns) {
			_document = document;
			_cells = new Cell[rows, columns];
			Borders = new Borders();
			var text = new StringBuilder();
			for (int row = 0; row < rows; row++) {
				for (int column = 0; column < columns; column++) {
					text.Append(EndOfCell);
				}
				text.Append('\r');
			}
			_start = document.Range(position, position);
			document.Insert(position, text.ToString(), _start);
			int cellPosition = position;
			for (int row = 0; row < rows; row++) {
				for (int column = 0; column < columns; column++) {
					Range cellRange = document.Range(cellPosition, cellPosition + 1);
					cellRange.StickyStart = true;
					_cells[row, column] = new Cell(cellRange);
					cellPosition++;
				}
				cellPosition++;
			}
		}

		public Borders Borders { get; private set; }

		public bool ApplyStyleHeadingRows { get; set; }

		public Range Range {
			get { return _start; }
		}

		/// <summary>
		/// The cell at the 1-based row and column.
		/// </summary>
		public Cell Cell(int row, int column) {
			return _cells[row - 1, column - 1];
		}
	}

	/// <summary>
	/// The tables of a document.
	/// </summary>
	public class Tables : IEnumerable
	{
		private readonly Document _document;
		private readonly List<Table> _tables = new List<Table>();

		internal Tables(Document document) {
			_document = document;
		}

		public int Count {
			get { return _tables.Count; }
		}

		public Table this[int index] {
			get { return _tables[index - 1]; }
		}

		/// <summary>
		/// Adds an empty table at the range's start.
		/// </summary>
		public Table Add(Range range, int numRows, int numColumns, ref object defaultTableBehavior,
				ref object autoFitBehavior) {
			var table = new Table(_document, range.Start, numRows, numColumns);
			_tables.Add(table);
			return table;
		}

		public IEnumerator GetEnumerator() {
			return _tables.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// A floating picture.
	/// </summary>
	public class Shape
	{
		private readonly Document _document;

		internal Shape(Document document, string fileName, Range anchor) {
			_document = document;
			FileName = fileName;
			Anchor = anchor;
		}

		public string Name { get; set; }

		public string FileName { get; private set; }

		public Range Anchor { get; private set; }

		public InlineShape ConvertToInlineShape() {
			_document.Shapes.Remove(this);
			var inlineShape = new InlineShape(_document, FileName, Anchor) { Name = Name };
			_document.InlineShapes.Register(inlineShape);
			return inlineShape;
		}
	}

	/// <summary>
	/// A picture in the text flow.
	/// </summary>
	public class InlineShape
	{
		private readonly Document _document;

		internal InlineShape(Document document, string fileName, Range range) {
			_document = document;
			FileName = fileName;
			Range = range;
		}

		public string Name { get; set; }

		public string FileName { get; private set; }

		public Range Range { get; private set; }

		public Shape ConvertToShape() {
			_document.InlineShapes.Unregister(this);
			var shape = new Shape(_document, FileName, Range) { Name = Name };
			_document.Shapes.Register(shape);
			return shape;
		}
	}

	/// <summary>
	/// The floating pictures of a document.
	/// </summary>
	public class Shapes : IEnumerable
	{
		private readonly Document _document;
		private readonly List<Shape> _shapes = new List<Shape>();

		internal Shapes(Document document) {
			_document = document;
		}

		public int Count {
			get { return _shapes.Count; }
		}

		public Shape AddPicture(string fileName, ref object linkToFile, ref object saveWithDocument, ref object left,
				ref object top, ref object width, ref object height, ref object anchor) {
			Range range = anchor as Range ?? _document.Application.Selection.Range;
			var shape = new Shape(_document, fileName, range);
			_shapes.Add(shape);
			return shape;
		}

		internal void Register(Shape shape) {
			_shapes.Add(shape);
		}

		internal void Remove(Shape shape) {
			_shapes.Remove(shape);
		}

		public IEnumerator GetEnumerator() {
			return _shapes.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// The pictures in a document's text, or those added at one range.
	/// </summary>
	public class InlineShapes : IEnumerable
	{
		private readonly Document _document;
		private readonly Range _range;
		private readonly List<InlineShape> _shapes;

		internal InlineShapes(Document document) {
			_document = document;
			_shapes = new List<InlineShape>();
		}

		internal InlineShapes(Document document, Range range) {
			_document = document;
			_range = range;
			_shapes = document.InlineShapes._shapes;
		}

		public int Count {
			get { return _shapes.Count; }
		}

		/// <summary>
		/// Adds a picture at the range, shown in the text as one object character.
		/// </summary>
		public InlineShape AddPicture(string fileName, ref object linkToFile, ref object saveWithDocument,
				ref object range) {
			Range target = range as Range ?? _range ?? _document.Application.Selection.Range;
			var placeholder = _document.Range(target.Start, target.Start);
			_document.Insert(target.Start, "\uFFFC", placeholder);
			var shape = new InlineShape(_document, fileName, placeholder);
			_shapes.Add(shape);
			return shape;
		}

		internal void Register(InlineShape shape) {
			_shapes.Add(shape);
		}

		internal void Unregister(InlineShape shape) {
			_shapes.Remove(shape);
		}

		public IEnumerator GetEnumerator() {
			return _shapes.ToArray().GetEnumerator();
		}
	}
}
