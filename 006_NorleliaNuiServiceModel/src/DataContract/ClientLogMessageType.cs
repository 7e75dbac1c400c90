/*
 * Levels for client log messages; implicit values run Error 0, Debugger 1, Info 2.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	public enum ClientLogMessageType
	{
		Error,
		Debugger,
		Info
	}
}
