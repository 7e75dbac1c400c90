namespace Norlelia.UI.WebControls.Controls
{
	#region Class: SilverlightScriptableEventCollection

	/// <summary>
	/// The events of a Silverlight component that its page script listens to.
	/// </summary>
	public class SilverlightScriptableEventCollection : StateManagedCollection<SilverlightScriptableEvent>
	{
	}

	#endregion
}
