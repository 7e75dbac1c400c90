using System.Collections.Generic;

namespace Norlelia.Common.Git {
	/// <summary>
	/// Called when negotiation is done and before the pack is pushed; false stops the push.
	/// </summary>
	public interface IGitHandlers_PrePushHandler {
		bool Invoke(IEnumerable<IGitPushUpdate> updates);
	}
}
