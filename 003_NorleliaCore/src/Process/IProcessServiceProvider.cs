namespace Norlelia.Core.Process
{
	using Norlelia.Core;

	/// <summary>
	/// Builds component sets, optionally with a given parameter store.
	/// </summary>
	interface IProcessServiceProvider
	{
		IProcessComponentSetStateService FlowEngineStateService { get; }

		ProcessComponentSet CreateProcessComponentSet(UserConnection userConnection, BaseProcessSchema schema);

		ProcessComponentSet CreateProcessComponentSet(UserConnection userConnection, BaseProcessSchema schema,
			IProcessParameterStore parameterStore);
	}
}
