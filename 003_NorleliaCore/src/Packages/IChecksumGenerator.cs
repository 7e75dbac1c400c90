/*
 * Clears the stored checksums for the given identifiers.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Norlelia.Core.Metadata;
namespace Norlelia.Core.Packages
{
	internal interface IChecksumGenerator
	{
		void ClearChecksums(IEnumerable<System.Guid> ids);
	}
}
