/*
 * Carries the outcome of a translation action as a success flag plus message. Instances come only
 * from the two static factories, so a success always has an empty message and a failure carries a
 * message that has passed the null check.
 */
using Norlelia.Common;

namespace Norlelia.Core.Translation {

	#region Class: ActionResult
	internal class ActionResult  : IActionResult {
		
		#region Constructors: Private

		private ActionResult(bool isSuccess, string message) {
			IsSuccess = isSuccess;
			Message = message;
		}

		#endregion

		#region Properties: Public

		public bool IsSuccess { get; private set; }
		
		public string Message { get; private set; }

		#endregion

		#region Methods: Public

		public static IActionResult CreateSuccessResult() {
			return new ActionResult(true, string.Empty);
		}

		public static IActionResult CreateFailureResult(string message) {
			ValidateUtilities.CheckArgumentNull(message, "message");
			return new ActionResult(false, message);
		}

		#endregion
		
	}
	#endregion
	
}
