/*
 * Holds string constants equal to the names of standard LINQ query operators. These cover Select
 * and Where, the OrderBy and ThenBy pairs in ascending and descending form, LongCount, Take and
 * Skip, so every use of a name can share one spelling.
 */
using Norlelia.Common;
namespace Norlelia.Core.Entities
{
	internal static class CallMethodNames
	{
		public const string SelectCallMethodName = "Select";
		public const string WhereCallMethodName = "Where";
		public const string OrderByCallMethodName = "OrderBy";
		public const string OrderByDescCallMethodName = "OrderByDescending";
		public const string ThenByCallMethodName = "ThenBy";
		public const string ThenByDescCallMethodName = "ThenByDescending";
		public const string LongCountCallMethodName = "LongCount";
		public const string TakeCallMethodName = "Take";
		public const string SkipCallMethodName = "Skip";
	}
}
