namespace Norlelia.UI.WebControls
{
	using System.ComponentModel;
	using System.Web.UI;

	/// <summary>
	/// Simple Container Control to allow for custom placement of Scripts and Styles in the <head> of the Page 
	/// by the ScriptManager.If the Page does not contain a <ext:ScriptContainer> control, 
	/// the <script>'s and <style>'s will be added as the last items in the <head>.
	/// The ScriptContainer does not render any HTML to the Page.
	/// </summary>
	[Description("Simple Container Control to allow for custom placement of Scripts and Styles in the <head> of " +
		"the Page by the ScriptManager.If the Page does not contain a <ext:ScriptContainer> control, the " +
		"<script>'s and <style>'s will be added as the last items in the <head>.The ScriptContainer does not " +
		"render any HTML to the Page.")]
	[ToolboxItem(false), ToolboxData("<{0}:ScriptContainer runat=\"server\" />"), NonVisualControl]
	public class ScriptContainer : Control {
	}
}
