/*
 * Holds a source control repository's id, name, address and active flag, all set once through the
 * constructor; the debugger view shows the name and address.
 */
namespace Norlelia.Core.Packages {
	using System;
	using System.Diagnostics;
	using Norlelia.Common;

	[DebuggerDisplay("Name={Name};Address={Address}")]
	internal class SourceControlDescriptor
	{

		#region Constructors: Public

		public SourceControlDescriptor(Guid id, string name, Uri address, bool isActive) {
			Id = id;
			Name = name;
			Address = address;
			IsActive = isActive;
		}

		#endregion

		#region Properties: Public

		public Guid Id { get; private set; }

		public string Name { get; private set; }

		public Uri Address { get; private set; }

		public bool IsActive { get; private set; }

		#endregion

	}
}
