// Stand-in for the DevExpress.XtraEditors controls (DevExpress WinForms editors): SimpleButton, LabelControl,
// TextEdit, ComboBoxEdit and PanelControl, each over the WinForms control of the same kind.
namespace DevExpress.XtraEditors
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;

	/// <summary>
	/// A push button that takes its image from an <see cref="ImageCollection"/>.
	/// </summary>
	public class SimpleButton : Button
	{
		private ImageCollection _imageList;
		private int _imageIndex = -1;

		public new object ImageList {
			get { return _imageList; }
			set {
				_imageList = value as ImageCollection;
				UpdateImage();
			}
		}

		public new int ImageIndex {
			get { return _imageIndex; }
			set {
				_imageIndex = value;
				UpdateImage();
			}
		}

		private void UpdateImage() {
			Image = _imageList == null ? null : _imageList.Images[_imageIndex];
		}
	}

	/// <summary>
	/// How a label sizes itself to its text.
	/// </summary>
	public enum LabelAutoSizeMode
	{
		Default,
		None,
		Horizontal,
		Vertical
	}

	/// <summary>
	/// A text label.
	/// </summary>
	public class LabelControl : Label
	{
		private LabelAutoSizeMode _autoSizeMode = LabelAutoSizeMode.Default;

		public new LabelAutoSizeMode AutoSizeMode {
			get { return _autoSizeMode; }
			set {
				_autoSizeMode = value;
				AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
			}
		}
	}

	/// <summary>
	/// A panel with a border.
	/// </summary>
	public class PanelControl : Panel, ISupportInitialize
	{
		public PanelControl() {
			BorderStyle = BorderStyle.FixedSingle;
		}

		public void BeginInit() {
		}

		public void EndInit() {
		}
	}

	/// <summary>
	/// A one-line text editor; EditValue is its text.
	/// </summary>
	public class TextEdit : TextBox
	{
		private readonly RepositoryItemTextEdit _properties;

		public TextEdit() {
			_properties = new RepositoryItemTextEdit(this);
		}

		public RepositoryItemTextEdit Properties {
			get { return _properties; }
		}

		public object EditValue {
			get { return Text; }
			set { Text = value == null ? string.Empty : value.ToString(); }
		}

		public event EventHandler EditValueChanged;

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			if (EditValueChanged != null) {
				EditValueChanged(this, e);
			}
		}
	}

	/// <summary>
	/// A drop-down list with editor buttons: opening the list presses the Combo button, other buttons
	/// are shown beside the list.
	/// </summary>
	public class ComboBoxEdit : UserControl
	{
		private readonly ComboBox _comboBox;
		private readonly RepositoryItemComboBox _properties;
		private readonly Panel _buttonPanel;

		public ComboBoxEdit() {
			_comboBox = new ComboBox { Dock = DockStyle.Fill };
			_buttonPanel = new Panel { Dock = DockStyle.Right, Width = 0 };
			_properties = new RepositoryItemComboBox(_comboBox);
			_properties.Buttons.Changed += (sender, e) => CreateButtons();
			_comboBox.DropDown += ComboBoxDropDown;
			_comboBox.SelectedIndexChanged += (sender, e) => OnSelectedIndexChanged(e);
			_comboBox.SelectedValueChanged += (sender, e) => OnSelectedValueChanged(e);
			Controls.Add(_comboBox);
			Controls.Add(_buttonPanel);
			Height = _comboBox.Height;
		}

		public RepositoryItemComboBox Properties {
			get { return _properties; }
		}

		public object SelectedItem {
			get { return _comboBox.SelectedItem; }
			set {
				if (value == null) {
					_comboBox.SelectedIndex = -1;
				} else {
					_comboBox.SelectedItem = value;
				}
			}
		}

		public int SelectedIndex {
			get { return _comboBox.SelectedIndex; }
			set { _comboBox.SelectedIndex = value; }
		}

		public override string Text {
			get { return _comboBox.Text; }
			set { _comboBox.Text = value; }
		}

		public new bool TabStop {
			get { return _comboBox.TabStop; }
			set { _comboBox.TabStop = value; }
		}

		public event EventHandler SelectedIndexChanged;

		public event EventHandler SelectedValueChanged;

		public event ButtonPressedEventHandler ButtonClick {
			add { _properties.ButtonClick += value; }
			remove { _properties.ButtonClick -= value; }
		}

		/// <summary>
		/// Presses an editor button as a click on it would.
		/// </summary>
		public void PerformClick(EditorButton button) {
			_properties.RaiseButtonClick(this, button);
		}

		protected virtual void OnSelectedIndexChanged(EventArgs e) {
			if (SelectedIndexChanged != null) {
				SelectedIndexChanged(this, e);
			}
		}

		protected virtual void OnSelectedValueChanged(EventArgs e) {
			if (SelectedValueChanged != null) {
				SelectedValueChanged(this, e);
			}
		}

		private void ComboBoxDropDown(object sender, EventArgs e) {
			foreach (EditorButton button in _properties.Buttons) {
				if (button.Kind == ButtonPredefines.Combo) {
					_properties.RaiseButtonClick(this, button);
				}
			}
		}

		private void CreateButtons() {
			_buttonPanel.Controls.Clear();
			int width = 0;
			foreach (EditorButton button in _properties.Buttons) {
				if (button.Kind == ButtonPredefines.Combo) {
					continue;
				}
				EditorButton editorButton = button;
				var control = new Button {
					Text = button.Kind == ButtonPredefines.Ellipsis ? "..." : button.Kind.ToString(),
					Dock = DockStyle.Right,
					Width = 24
				};
				control.Click += (sender, e) => _properties.RaiseButtonClick(this, editorButton);
				_buttonPanel.Controls.Add(control);
				width += control.Width;
			}
			_buttonPanel.Width = width;
		}
	}
}
