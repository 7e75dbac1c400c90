namespace Norlelia.Core.Applications.Abstractions.Sellezon
{
	#region Interface: IOptionalTemplateData

	/// <summary>
	/// Optional data of the template an application is created from.
	/// </summary>
	public interface IOptionalTemplateData
	{
	}

	#endregion
}
