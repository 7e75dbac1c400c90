/*
 * Delegate type taking a user connection and a StringBuilder; it returns nothing, so results can
 * only come back through that builder.
 */
namespace Norlelia.Core.Process
{
	using System.Text;
	using Norlelia.Core;

	public delegate void ExpressionConverter(UserConnection userConnection, StringBuilder sb);
}
