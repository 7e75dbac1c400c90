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
		Next,

		/// <summary>
		/// Reading downward: the rows after the pageable condition values, or from the start of the ordered rows
		/// when there are none; the name that EntityDataSource uses for <see cref="Next"/>.
		/// </summary>
		Down = Next,

		/// <summary>
		/// The first page of the ordered rows; with <see cref="GoToPage"/>, the page that the pageable condition
		/// values (the values of the last row read before) lead to.
		/// </summary>
		FirstPage = 4,

		/// <summary>
		/// Combined with <see cref="FirstPage"/>: the page begins after the row of the pageable condition values.
		/// </summary>
		GoToPage = 8
	}
}
