/*
 * Defines an exception type that carries a message describing an import failure.
 */
namespace Norlelia.Core {
	#region Usings

	using System;

	#endregion

	public class ImportException : ApplicationException {

		#region Constructors: public

		public ImportException(string message) : base(message) {
		}

		#endregion

	}

}
