// Stand-in for DevExpress.XtraEditors.Repository (DevExpress WinForms editors): the Properties object of each editor.
namespace DevExpress.XtraEditors.Repository
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.XtraEditors.Controls;

	/// <summary>
	/// Settings of a text editor.
	/// </summary>
	public class RepositoryItemTextEdit : ISupportInitialize
	{
		private readonly TextBox _textBox;

		internal RepositoryItemTextEdit(TextBox textBox) {
			_textBox = textBox;
		}

		public char PasswordChar {
			get { return _textBox.PasswordChar; }
			set { _textBox.PasswordChar = value; }
		}

		public void BeginInit() {
		}

		public void EndInit() {
		}
	}

	/// <summary>
	/// Settings of a combo box editor: its items, buttons and the button click event.
	/// </summary>
	public class RepositoryItemComboBox : ISupportInitialize
	{
		private readonly ComboBox _comboBox;
		private readonly ComboBoxItemCollection _items;
		private readonly EditorButtonCollection _buttons = new EditorButtonCollection();

		internal RepositoryItemComboBox(ComboBox comboBox) {
			_comboBox = comboBox;
			_items = new ComboBoxItemCollection(comboBox);
		}

		public ComboBoxItemCollection Items {
			get { return _items; }
		}

		public EditorButtonCollection Buttons {
			get { return _buttons; }
		}

		/// <summary>
		/// DisableTextEditor and HideTextEditor both become a drop-down list here, so
		/// DisableTextEditor reads back as HideTextEditor; in DevExpress this property returns the
		/// value that was set, and DisableTextEditor keeps the text box visible but not editable.
		/// </summary>
		public TextEditStyles TextEditStyle {
			get {
				return _comboBox.DropDownStyle == ComboBoxStyle.DropDownList ? TextEditStyles.HideTextEditor
					: TextEditStyles.Standard;
			}
			set {
				_comboBox.DropDownStyle = value == TextEditStyles.Standard ? ComboBoxStyle.DropDown
					: ComboBoxStyle.DropDownList;
			}
		}

		public event ButtonPressedEventHandler ButtonClick;

		internal void RaiseButtonClick(object sender, EditorButton button) {
			if (ButtonClick != null) {
				ButtonClick(sender, new ButtonPressedEventArgs(button));
			}
		}

		public void BeginInit() {
		}

		public void EndInit() {
		}
	}

	/// <summary>
	/// The items of a combo box editor.
	/// </summary>
	public class ComboBoxItemCollection : IEnumerable
	{
		private readonly ComboBox _comboBox;

		internal ComboBoxItemCollection(ComboBox comboBox) {
			_comboBox = comboBox;
		}

		public int Count {
			get { return _comboBox.Items.Count; }
		}

		public object this[int index] {
			get { return _comboBox.Items[index]; }
		}

		public void Add(object item) {
			_comboBox.Items.Add(item);
		}

		public void AddRange(ICollection items) {
			foreach (object item in items) {
				_comboBox.Items.Add(item);
			}
		}

		public int IndexOf(object item) {
			return _comboBox.Items.IndexOf(item);
		}

		public void Clear() {
			_comboBox.Items.Clear();
		}

		public IEnumerator GetEnumerator() {
			return _comboBox.Items.GetEnumerator();
		}
	}
}
