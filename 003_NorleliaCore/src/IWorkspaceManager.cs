namespace Norlelia.Core
{
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Менеджер рабочих пространств.
	/// </summary>
	public interface IWorkspaceManager
	{
		/// <summary>
		/// Возвращает рабочее пространство по имени.
		/// </summary>
		/// <param name="name">Значение типа string.</param>
		/// <returns>Значение типа <see cref="SysWorkspace"/>.</returns>
		SysWorkspace GetWorkspaceByName(string name);
	}
}
