namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;

	#region Interface: ICompositeObject

	/// <summary>
	/// An object made of named values.
	/// </summary>
	public interface ICompositeObject : IEnumerable<KeyValuePair<string, object>>
	{

		/// <summary>
		/// Gets the value of <paramref name="key"/>; when the key is missing, a new instance of
		/// <paramref name="valueType"/>.
		/// </summary>
		/// <returns>True when the key was found.</returns>
		bool TryGetValue(string key, Type valueType, out object value);

	}

	#endregion

}
