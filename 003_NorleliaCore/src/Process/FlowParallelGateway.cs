/*
 * Parallel join gateway that holds traversal until every incoming sequence flow has delivered a
 * token. Each arrival records the previous element's UId in a token set and flags the state as
 * changed. Once the sources of all flows targeting this gateway are present, traversal continues
 * and the set is emptied. Tokens are serialized as a collection, so a partly joined gateway can be
 * restored from stored data.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	public class FlowParallelGateway: FlowElement
	{
		private const string FlowTokensPropertyName = "IF1";
		private const string FlowTokenPropertyName = "IF2";
		private bool _stateChanged;
		private readonly HashSet<Guid> _flowTokens = new HashSet<Guid>();

		private FlowParallelGateway(FlowParallelGateway flowParallelGateway) : base(flowParallelGateway)
		{
		}

		public FlowParallelGateway(FlowSchema flowSchema) : base(flowSchema, "PG")
		{
		}

		private HashSet<Guid> FlowTokens
		{
			get {
				return _flowTokens;
			}
		}

		/// <summary>
		/// Makes FlowSchema.GetFlowElementInstance clone this element, so the token set lives on a
		/// separate instance; the copy constructor leaves the clone's set empty.
		/// </summary>
		internal override bool UseClonedInstance
		{
			get {
				return true;
			}
		}

		internal override bool ForceSaveState
		{
			get {
				return _stateChanged;
			}
		}

		private void ReadFlowTokens(DataReader dataReader)
		{
			dataReader.ReadInto();
			while (dataReader.ReadNextCollectionItem()) {
				dataReader.ReadInto();
				do {
					var uid = dataReader.GetGuidValue();
					FlowTokens.Add(uid);
					dataReader.Read();
				} while (StringUtilities.IsNotNullOrEmpty(dataReader.CurrentName));
				dataReader.ReadOut();
			}
			dataReader.ReadOut();
		}

		public override void WriteProperties(Norlelia.Common.DataWriter dataWriter)
		{
			base.WriteProperties(dataWriter);
			dataWriter.WriteStartCollection(FlowTokensPropertyName);
			foreach (Guid uid in FlowTokens)
			{
				dataWriter.WriteStartObject();
				dataWriter.WriteValue(FlowTokenPropertyName, uid, Guid.Empty);
				dataWriter.WriteFinishObject();
			}
			dataWriter.WriteFinishCollection();
		}

		public override void ReadProperties(DataReader dataReader)
		{
			base.ReadProperties(dataReader);
			switch (dataReader.CurrentName)
			{
				case FlowTokensPropertyName:
						ReadFlowTokens(dataReader);
					break;
			}
			// This runs after every property read, so freshly loaded state is not reported as
			// changed.
			_stateChanged = false;
		}

		public override void Accept(FlowVisitor visitor, FlowElement previousFlowElement)
		{
			if (previousFlowElement == null) {
				throw new Norlelia.Common.ArgumentNullOrEmptyException(nameof(previousFlowElement));
			}
			FlowTokens.Add(previousFlowElement.UId);
			_stateChanged = true;
			// Example: flows from A and B target this gateway. A arrives, the tokens are {A}, B is
			// missing, so it returns. B arrives, the tokens are {A, B}, and traversal passes on.
			// With no incoming flows the check passes at once.
			IEnumerable<SequenceFlow> forwardFlows = FlowSchema.FindSequenceFlowsByTargetUId(UId);
			foreach (var flow in forwardFlows) {
				if (!FlowTokens.Contains(flow.SourceFlowElementUId)) {
					return;
				}
			}
			base.Accept(visitor, this);
			FlowTokens.Clear();
		}

		public override FlowElement Clone()
		{
			return new FlowParallelGateway(this);
		}

	}

}
