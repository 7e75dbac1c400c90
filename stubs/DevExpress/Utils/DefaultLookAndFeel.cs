// Stand-in for DevExpress.LookAndFeel.DefaultLookAndFeel and UserLookAndFeel (DevExpress WinForms skins):
// the forms only name a skin; plain WinForms drawing is used.
namespace DevExpress.LookAndFeel
{
	using System.ComponentModel;

	/// <summary>
	/// Skin settings.
	/// </summary>
	public class UserLookAndFeel
	{
		public string SkinName { get; set; }
	}

	/// <summary>
	/// The component that sets the application's default skin.
	/// </summary>
	public class DefaultLookAndFeel : Component
	{
		private readonly UserLookAndFeel _lookAndFeel = new UserLookAndFeel();

		public DefaultLookAndFeel() {
		}

		public DefaultLookAndFeel(IContainer container) {
			if (container != null) {
				container.Add(this);
			}
		}

		public UserLookAndFeel LookAndFeel {
			get { return _lookAndFeel; }
		}
	}
}
