namespace Norlelia.Core.AppearanceSettings.Models
{
	#region Enum: ModalSize

	/// <summary>
	/// Size of modal windows.
	/// </summary>
	public enum ModalSize
	{
		Small,
		Medium,
		Large
	}

	#endregion
}
