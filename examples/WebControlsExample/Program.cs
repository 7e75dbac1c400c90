using System;
using Norlelia.UI.WebControls;
using Norlelia.UI.WebControls.Controls;
using Norlelia.UI.WebControls.Utilities;

namespace WebControlsExample
{
	/// <summary>
	/// Builds a page button as a page schema would (an id, a close result and a server click handler) and prints
	/// the client configuration the button and its server event write for the page's script.
	/// </summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			var button = new Button { ID = args.Length > 0 ? args[0] : "SaveButton", CloseResult = CloseResult.Ok };
			button.AjaxEvents.Click.Event += (sender, e) => { };
			Console.WriteLine("Button: {0}", button.GetClientConfig());
			Console.WriteLine("Server events: {0}", button.AjaxEvents.GetClientConfig());
		}
	}
}
