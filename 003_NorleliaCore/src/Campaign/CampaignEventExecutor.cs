namespace Norlelia.Core.Campaign
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.ExceptionServices;
	using Norlelia.Common;

	/// <summary>
	/// Raises a campaign lifecycle event (one of the handler interfaces of
	/// <see cref="Norlelia.Core.Campaign.EventHandler"/>) on the elements of a campaign that handle it.
	/// </summary>
	public class CampaignEventExecutor
	{

		#region Constructors: Public

		public CampaignEventExecutor(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		public UserConnection UserConnection { get; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Calls the handler method of <paramref name="eventHandlerType"/> on every flow element of the
		/// campaign that implements it, in element order. The handler's own exception is rethrown as is.
		/// </summary>
		public void HandleEvent(CampaignSchema campaignSchema, Type eventHandlerType) {
			ValidateUtilities.CheckArgumentNull(campaignSchema, "campaignSchema");
			ValidateUtilities.CheckArgumentNull(eventHandlerType, "eventHandlerType");
			MethodInfo handlerMethod = eventHandlerType.GetMethods().Single();
			foreach (object element in campaignSchema.FlowElements.Cast<object>()
					.Where(eventHandlerType.IsInstanceOfType).ToList()) {
				try {
					handlerMethod.Invoke(element, null);
				} catch (TargetInvocationException e) when (e.InnerException != null) {
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		#endregion

	}
}
