namespace Norlelia.Core.Process
{

	#region Class: ProcessComponentSetStateServiceExtensions

	/// <summary>
	/// Сохранение экземпляра процесса, созданного для движка (<see cref="ProcessComponentSet"/>), через
	/// <see cref="IProcessComponentSetStateService"/>.
	/// </summary>
	public static class ProcessComponentSetStateServiceExtensions
	{

		#region Methods: Public

		/// <summary>
		/// Сохраняет экземпляр процесса <paramref name="process"/>, созданный для движка.
		/// </summary>
		public static void SaveProcessComponentSet(this IProcessComponentSetStateService stateService,
				Process process) {
			stateService.SaveProcessComponentSet((ProcessComponentSet)process);
		}

		#endregion

	}

	#endregion

}
