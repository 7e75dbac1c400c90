namespace Norlelia.Common
{
	using System.Collections.Generic;

	#region Interface: ICompositeObjectList<T>

	/// <summary>
	/// A list of composite objects.
	/// </summary>
	/// <typeparam name="T">Type of the composite objects.</typeparam>
	public interface ICompositeObjectList<out T> : IReadOnlyList<T>
		where T : ICompositeObject
	{
	}

	#endregion

}
