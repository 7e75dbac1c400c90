/*
 * Contract for the hooks run before and after a scoped call.
 */
namespace Norlelia.Common.CallContext
{
	internal interface ICallContextInitializer
	{
		void Init ();
		void Reset ();
	}
}
