using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum PageableSelectDirection
	{
		/// <summary>
		/// Member order fixes the values; Prior is 0, so a default-initialized value means Prior,
		/// not First.
		/// </summary>
		Prior,
		First,
		Current,
		Next
	}
}
