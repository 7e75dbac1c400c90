/*
 * Contract for finding a byte pattern or a single byte in a stream or an array.
 */
using System.IO;

namespace Norlelia.Common
{
	internal interface IDataFinder
	{
		int FindIndexOf(Stream source, byte[] pattern);
		int FindIndexOf(byte[] source, byte[] pattern);
		int FindByte(byte[] source, int index);
		int FindByte(Stream source, int index);
	}
}
