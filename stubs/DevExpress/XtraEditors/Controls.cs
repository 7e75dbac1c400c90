// Stand-in for DevExpress.XtraEditors.Controls (DevExpress WinForms editors): editor buttons and their click event.
namespace DevExpress.XtraEditors.Controls
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The predefined kinds of an editor button.
	/// </summary>
	public enum ButtonPredefines
	{
		Ellipsis,
		Combo,
		Glyph,
		Close,
		OK,
		Delete
	}

	/// <summary>
	/// How the text box part of a button editor behaves.
	/// </summary>
	public enum TextEditStyles
	{
		Standard,
		DisableTextEditor,
		HideTextEditor
	}

	/// <summary>
	/// A button shown inside an editor.
	/// </summary>
	public class EditorButton
	{
		public EditorButton() : this(ButtonPredefines.Ellipsis) {
		}

		public EditorButton(ButtonPredefines kind) {
			Kind = kind;
		}

		public ButtonPredefines Kind { get; set; }
	}

	/// <summary>
	/// The buttons of an editor.
	/// </summary>
	public class EditorButtonCollection : List<EditorButton>
	{
		internal event EventHandler Changed;

		public new void AddRange(IEnumerable<EditorButton> buttons) {
			base.AddRange(buttons);
			if (Changed != null) {
				Changed(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Names the editor button that was pressed.
	/// </summary>
	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button) {
			Button = button;
		}

		public EditorButton Button { get; private set; }
	}

	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}
