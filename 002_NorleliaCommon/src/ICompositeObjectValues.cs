namespace Norlelia.Common
{

	#region Interface: ICompositeObjectValues

	/// <summary>
	/// Typed access to the named values of a composite object.
	/// </summary>
	public interface ICompositeObjectValues
	{

		/// <summary>
		/// Gets the value of <paramref name="key"/> converted to <typeparamref name="TValueType"/>.
		/// </summary>
		/// <returns>True when the key was found.</returns>
		bool TryGetValue<TValueType>(string key, out TValueType value);

	}

	#endregion

}
