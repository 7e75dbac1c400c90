/*
 * Event data carrying two flow elements of one type: a source instance and an executing one.
 */
namespace Norlelia.Core.Process
{
	using System;

	internal class PrepareForReexecuteEventArgs<TProcessElemnt> : EventArgs where TProcessElemnt : ProcessFlowElement
	{

		public TProcessElemnt SourceInstance {
			get;
			set;
		}

		public TProcessElemnt ExecutingInstace {
			get;
			set;
		}
	}
}
