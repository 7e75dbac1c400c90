/*
 * Adds a visibility setting for closeable tokens, exposed as lowercase text formed with the
 * invariant culture so output does not vary by locale.
 */
using System;
using System.Globalization;

namespace Norlelia.Core.CodeGeneration
{
	public abstract class VisibilityConfigurableToken : CloseableToken
	{
		#region Properties: Public

		public GeneratorTokenVisibility TokenVisibility { get; protected set; }

		public string TokenVisibilityString {
			get { return TokenVisibility.ToString().ToLower(CultureInfo.InvariantCulture); }
		}

		#endregion Properties: Public
	}
}
