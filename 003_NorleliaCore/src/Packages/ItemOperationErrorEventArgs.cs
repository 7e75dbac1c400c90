/*
 * Pairs a descriptor with the exception raised for it, for error event handlers; both are fixed at
 * construction.
 */
using System;

namespace Norlelia.Core.Packages
{
	public class ItemOperationErrorEventArgs : EventArgs
	{
		public ItemOperationErrorEventArgs(Descriptor descriptor, Exception exception) {
			Descriptor = descriptor;
			Exception = exception;
		}

		public Descriptor Descriptor {
			get;
			private set;
		}

		public Exception Exception {
			get;
			private set;
		}
	}
}
