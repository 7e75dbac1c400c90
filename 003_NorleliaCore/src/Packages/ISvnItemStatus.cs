/*
 * Read-only status of one item: its node kind, content status, both paths and conflict flag.
 */
namespace Norlelia.Core.Packages
{
	using SharpSvn;

	public interface ISvnItemStatus
	{
		SvnNodeKind NodeKind { get; }

		SvnStatus LocalContentStatus { get; }

		string Path { get; }

		string FullPath { get; }

		bool Conflicted { get; }
	}
}
