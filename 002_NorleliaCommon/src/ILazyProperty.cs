namespace Norlelia.Common
{

	#region Interface: ILazyProperty<TInstance>

	/// <summary>
	/// A property value kept aside until the instance that owns the property exists.
	/// </summary>
	/// <typeparam name="TInstance">Type of the owning instance.</typeparam>
	public interface ILazyProperty<in TInstance>
		where TInstance : class
	{

		/// <summary>
		/// Copies a value kept aside into the property of <paramref name="instance"/>.
		/// </summary>
		void InitValue(TInstance instance);

	}

	#endregion

}
