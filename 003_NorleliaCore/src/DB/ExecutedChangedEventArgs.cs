namespace Norlelia.Core.DB
{
	using System;

	#region Class: ExecutedChangedEventArgs

	/// <summary>
	/// Аргументы события <see cref="ExecutedChangedEventHandler"/>.
	/// </summary>
	public class ExecutedChangedEventArgs : EventArgs
	{
	}

	#endregion
}
