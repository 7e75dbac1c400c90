namespace Norlelia.Core.Profiles
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Интерфейс для объекта, объекта могут быть сериализованы в профиль.
	/// </summary>
	public interface IProfileSerializable
	{
		/// <summary>
		/// Identifies the object whose profile data is read and written.
		/// </summary>
		Guid UId { get; }

		/// <summary>
		/// Restores the state produced by WriteProfileData.
		/// </summary>
		void ReadProfileData(DataReader reader);

		void WriteProfileData(DataWriter writer);
	}
}
