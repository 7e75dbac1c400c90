// Stand-in for DevExpress.Utils.DefaultBoolean (DevExpress WinForms utilities): the three-state flag the grid options take.
namespace DevExpress.Utils
{
	/// <summary>
	/// A flag that may also be left to the control's default.
	/// </summary>
	public enum DefaultBoolean
	{
		True,
		False,
		Default
	}
}
