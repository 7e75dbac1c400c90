// Stand-in for Microsoft.Office.Tools.Ribbon (Office add-in runtime): ribbons with tabs, groups, buttons and toggle
// buttons, as the add-in's designer code builds them. The host raises a ribbon's Load and a button's Click.
namespace Microsoft.Office.Tools.Ribbon
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;

	public enum RibbonControlSize
	{
		RibbonControlSizeRegular,
		RibbonControlSizeLarge
	}

	public class RibbonControlEventArgs : EventArgs
	{
		public RibbonControlEventArgs(RibbonControl control) {
			Control = control;
		}

		public RibbonControl Control { get; private set; }
	}

	public class RibbonUIEventArgs : EventArgs
	{
		public RibbonUIEventArgs(IRibbonUI ribbonUI) {
			RibbonUI = ribbonUI;
		}

		public IRibbonUI RibbonUI { get; private set; }
	}

	public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

	public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

	/// <summary>
	/// The host's view of a ribbon.
	/// </summary>
	public interface IRibbonUI
	{
		void ActivateTab(string controlId);

		void Invalidate();
	}

	/// <summary>
	/// A control placed on a ribbon.
	/// </summary>
	public abstract class RibbonComponent : Component
	{
		public string Name { get; set; }

		public string Label { get; set; }

		public object Tag { get; set; }

		public void SuspendLayout() {
		}

		public void ResumeLayout(bool performLayout) {
		}

		public void PerformLayout() {
		}
	}

	public abstract class RibbonControl : RibbonComponent
	{
		protected RibbonControl() {
			Enabled = true;
			Visible = true;
		}

		public bool Enabled { get; set; }

		public bool Visible { get; set; }
	}

	/// <summary>
	/// A ribbon button.
	/// </summary>
	public class RibbonButton : RibbonControl
	{
		public RibbonControlSize ControlSize { get; set; }

		public Image Image { get; set; }

		public string OfficeImageId { get; set; }

		public bool ShowImage { get; set; }

		public event RibbonControlEventHandler Click;

		/// <summary>
		/// Clicks the button as the user does in the host; a disabled or hidden button does nothing.
		/// </summary>
		public void PerformClick() {
			if (!Enabled || !Visible) {
				return;
			}
			OnClick();
		}

		protected virtual void OnClick() {
			if (Click != null) {
				Click(this, new RibbonControlEventArgs(this));
			}
		}
	}

	/// <summary>
	/// A ribbon button that stays pressed; a click flips Checked first.
	/// </summary>
	public class RibbonToggleButton : RibbonButton
	{
		public bool Checked { get; set; }

		protected override void OnClick() {
			Checked = !Checked;
			base.OnClick();
		}
	}

	public class RibbonGroup : RibbonControl
	{
		private readonly List<RibbonControl> _items = new List<RibbonControl>();

		public IList<RibbonControl> Items {
			get { return _items; }
		}
	}

	public class RibbonTab : RibbonControl
	{
		private readonly List<RibbonGroup> _groups = new List<RibbonGroup>();

		public IList<RibbonGroup> Groups {
			get { return _groups; }
		}
	}

	/// <summary>
	/// Creates ribbon controls.
	/// </summary>
	public class RibbonFactory
	{
		public RibbonTab CreateRibbonTab() {
			return new RibbonTab();
		}

		public RibbonGroup CreateRibbonGroup() {
			return new RibbonGroup();
		}

		public RibbonButton CreateRibbonButton() {
			return new RibbonButton();
		}

		public RibbonToggleButton CreateRibbonToggleButton() {
			return new RibbonToggleButton();
		}
	}

	/// <summary>
	/// Base of an add-in's ribbon: its tabs and Load event.
	/// </summary>
	public class RibbonBase : Component
	{
		private readonly List<RibbonTab> _tabs = new List<RibbonTab>();

		public RibbonBase(RibbonFactory factory) {
			Factory = factory;
			RibbonUI = new HostRibbonUI();
		}

		public RibbonFactory Factory { get; private set; }

		public string Name { get; set; }

		public string RibbonType { get; set; }

		public IList<RibbonTab> Tabs {
			get { return _tabs; }
		}

		public IRibbonUI RibbonUI { get; private set; }

		public event RibbonUIEventHandler Load;

		/// <summary>
		/// Raises Load, as the host does once the ribbon is shown.
		/// </summary>
		public void PerformLoad() {
			if (Load != null) {
				Load(this, new RibbonUIEventArgs(RibbonUI));
			}
		}

		public void SuspendLayout() {
		}

		public void ResumeLayout(bool performLayout) {
		}

		private class HostRibbonUI : IRibbonUI
		{
			public string ActiveTab { get; private set; }

			public void ActivateTab(string controlId) {
				ActiveTab = controlId;
			}

			public void Invalidate() {
			}
		}
	}

	/// <summary>
	/// The ribbons of an add-in, created on first use.
	/// </summary>
	public class RibbonCollectionBase
	{
		private readonly Dictionary<Type, RibbonBase> _ribbons = new Dictionary<Type, RibbonBase>();

		protected RibbonCollectionBase(RibbonFactory factory) {
			Factory = factory;
		}

		public RibbonFactory Factory { get; private set; }

		protected T GetRibbon<T>() where T : RibbonBase, new() {
			RibbonBase ribbon;
			if (!_ribbons.TryGetValue(typeof(T), out ribbon)) {
				ribbon = new T();
				_ribbons[typeof(T)] = ribbon;
			}
			return (T)ribbon;
		}
	}
}
