/*
 * Works on metadata strings: it extracts or strips the body or the LESS part, and it compares two
 * contents for equality.
 */
namespace Norlelia.Core.Metadata
{
	internal interface IMetadataContentManager
	{
		string GetBody(string metadata);
		string GetMetadataWithoutBody(string metadata);
		string GetLess(string metadata);
		string GetMetadataWithoutLess(string metadata);
		bool GetAreContentsEqual(string valueOne, string valueTwo);
	}
}
