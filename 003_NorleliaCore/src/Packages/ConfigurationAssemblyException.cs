namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Contains exception data's thrown when forming the configuration.
	/// </summary>
	public class ConfigurationAssemblyException : InvalidOperationException
	{
		#region Constructors: Public

		/// <summary>
		/// Constructor <see cref="ConfigurationAssemblyException"/> class.
		/// </summary>
		/// <param name="messages">A list of error messages.</param>
		public ConfigurationAssemblyException(IEnumerable<string> messages)
		{
			// Messages are kept as given, so the list may be null or lazily evaluated by the
			// caller.
			Messages = messages;
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// The list of messages about the error.
		/// </summary>
		public IEnumerable<string> Messages { get; private set; }

		#endregion
	}
}
