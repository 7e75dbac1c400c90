namespace Norlelia.Core.Process
{
	using System.Collections.Generic;
	using Norlelia.Common;

	#region Class: ProcessValidationResult

	/// <summary>
	/// Class represents information about errors occurred during business process validation process.
	/// </summary>
	public class ProcessValidationResult : IProcessValidationResult
	{

		#region Fields: Private

		private string _message;
		/// <summary>
		/// Defaults to interpretable until a setter or a nested result says otherwise.
		/// </summary>
		private ExecutionMode _executionMode = ExecutionMode.Interpretable;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Flag that indicate if there are errors, warnings or messages in validation results.
		/// </summary>
		public bool HasErrors {
			get;
			internal set;
		}

		/// <summary>
		/// Check whether there are validations that must be checked only in interpretable mode.
		/// </summary>
		public bool IsInterpretable {
			// A leaf result is interpretable unless its own mode is Compilable; a composite is
			// interpretable only when every nested result is.
			get {
				if (Results == null || Results.Count == 0) {
					return ExecutionMode != ExecutionMode.Compilable;
				}
				foreach (IProcessValidationResult item in Results) {
					if (!item.IsInterpretable) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// List of additional information related to the current or nested validation results.
		/// </summary>
		public IList<string> ValidatorInfo
		{
			get
			{
				// A new list is built on each read, so callers may modify it without affecting
				// this result.
				List<string> validatorInfo = new List<string>();
				if (Results == null || Results.Count == 0) {
					ExecutionMode mode = ExecutionMode;
					// A leaf reports its message only for the two compiled modes; an
					// interpretable-only leaf adds nothing.
					if (mode == ExecutionMode.Compilable || mode == ExecutionMode.CompileInterpretable) {
						validatorInfo.Add(Message);
					}
					return validatorInfo;
				}

				foreach (IProcessValidationResult item in Results) {
					IList<string> itemValidatorInfo = item.ValidatorInfo;
					// Duplicate entries from different nested validators are collapsed, so each
					// message appears once.
					validatorInfo.AddRangeIfNotExists(itemValidatorInfo);
				}

				return validatorInfo;
			}
		}

		/// <summary>
		/// Messages of the results that have errors: the result's own message for a leaf, the messages of the
		/// nested results otherwise (each once).
		/// </summary>
		public IList<string> ErrorMessages {
			get {
				var errorMessages = new List<string>();
				if (Results == null || Results.Count == 0) {
					if (HasErrors && !string.IsNullOrEmpty(_message)) {
						errorMessages.Add(_message);
					}
					return errorMessages;
				}
				foreach (IProcessValidationResult item in Results) {
					if (item is ProcessValidationResult result) {
						errorMessages.AddRangeIfNotExists(result.ErrorMessages);
					} else if (item.HasErrors && !string.IsNullOrEmpty(item.Message)) {
						errorMessages.AddRangeIfNotExists(new[] { item.Message });
					}
				}
				return errorMessages;
			}
		}

		/// <summary>
		/// The text of the message.
		/// </summary>
		public string Message {
			get { return _message; }
			set {
				// Null or empty text is rejected here, so a leaf always carries a real message.
				ValidateUtilities.CheckArgumentNullOrEmpty(value, "value");
				_message = value;
			}
		}

		/// <summary>
		/// Process execution mode.
		/// </summary>
		public ExecutionMode ExecutionMode {
			get
			{
				// Reading the mode of a composite writes into the stored field, so the getter has
				// side effects and its result depends on earlier calls.
				if (Results != null && Results.Count > 0) {
					foreach (IProcessValidationResult item in Results) {
						var itemExecutionMode = item.ExecutionMode;
						// One Compilable child decides the whole result, and the scan stops there.
						if (itemExecutionMode == ExecutionMode.Compilable) {
							return itemExecutionMode;
						}
						// CompileInterpretable sticks once reached; otherwise the last child's
						// mode wins, e.g. children Interpretable then CompileInterpretable give
						// CompileInterpretable.
						if (_executionMode != ExecutionMode.CompileInterpretable) {
							_executionMode = itemExecutionMode;
						}
					}
				}

				return _executionMode;
			}
			set {
				_executionMode = value;
			}
		}

		/// <summary>
		/// List of validation results from validators, located in state elements or process other elements.
		/// </summary>
		public LinkedList<IProcessValidationResult> Results { get; set; }

		#endregion

	}


	#endregion
}
