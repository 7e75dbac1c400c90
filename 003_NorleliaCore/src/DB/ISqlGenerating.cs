/*
 * Lets an object produce its SQL either as a returned string or by appending to a StringBuilder.
 */
using System.Text;
namespace Norlelia.Core.DB
{
	public interface ISqlGenerating
	{
		string GetSqlText();
		void BuildSqlText(StringBuilder sb);
	}
}
