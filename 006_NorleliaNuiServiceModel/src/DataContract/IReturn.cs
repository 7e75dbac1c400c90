namespace Norlelia.Nui.ServiceModel.DataContract
{
	#region Interface: IReturn<T>

	/// <summary>
	/// Marks a request DTO whose service answers with <typeparamref name="T"/>.
	/// </summary>
	/// <typeparam name="T">Type of the response.</typeparam>
	public interface IReturn<T>
	{
	}

	#endregion
}
