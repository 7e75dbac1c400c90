// Stand-in for Microsoft.Office.Tools.CustomTaskPane and CustomTaskPaneCollection (Office add-in runtime): task panes
// that an add-in shows beside a document window, each holding a WinForms user control.
namespace Microsoft.Office.Tools
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// <summary>
	/// A pane holding a user control, bound to the document window that was active when it was added.
	/// </summary>
	public class CustomTaskPane : IDisposable
	{
		private bool _visible;

		internal CustomTaskPane(UserControl control, string title, object window) {
			Control = control;
			Title = title;
			Window = window;
		}

		public UserControl Control { get; private set; }

		public string Title { get; private set; }

		/// <summary>
		/// The host's document window the pane belongs to.
		/// </summary>
		public object Window { get; private set; }

		public int Width { get; set; }

		/// <summary>
		/// Showing the pane creates its control, which raises the control's Load.
		/// </summary>
		public bool Visible {
			get { return _visible; }
			set {
				_visible = value;
				if (value && !Control.Created) {
					Control.CreateControl();
					Control.Visible = true;
				}
				Control.Visible = value;
				if (VisibleChanged != null) {
					VisibleChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler VisibleChanged;

		public void Dispose() {
			Control.Dispose();
		}
	}

	/// <summary>
	/// An add-in's task panes.
	/// </summary>
	public class CustomTaskPaneCollection : IEnumerable, IDisposable
	{
		private readonly List<CustomTaskPane> _panes = new List<CustomTaskPane>();
		private readonly Func<object> _activeWindow;

		/// <summary>
		/// The host gives the function that names its active document window.
		/// </summary>
		public CustomTaskPaneCollection(Func<object> activeWindow) {
			_activeWindow = activeWindow;
		}

		public int Count {
			get { return _panes.Count; }
		}

		public CustomTaskPane this[int index] {
			get { return _panes[index]; }
		}

		/// <summary>
		/// Adds a hidden pane for the active window.
		/// </summary>
		public CustomTaskPane Add(UserControl control, string title) {
			var pane = new CustomTaskPane(control, title, _activeWindow());
			_panes.Add(pane);
			return pane;
		}

		public bool Remove(CustomTaskPane customTaskPane) {
			bool removed = _panes.Remove(customTaskPane);
			if (removed) {
				customTaskPane.Dispose();
			}
			return removed;
		}

		public void RemoveAt(int index) {
			Remove(_panes[index]);
		}

		public IEnumerator GetEnumerator() {
			return _panes.ToArray().GetEnumerator();
		}

		public void Dispose() {
			foreach (CustomTaskPane pane in _panes.ToArray()) {
				Remove(pane);
			}
		}
	}

	/// <summary>
	/// Creates the add-in runtime's objects for the add-in.
	/// </summary>
	public class Factory
	{
		private readonly Ribbon.RibbonFactory _ribbonFactory = new Ribbon.RibbonFactory();

		public Ribbon.RibbonFactory GetRibbonFactory() {
			return _ribbonFactory;
		}
	}
}
