namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// The sequence flow object in the process schema.
	/// </summary>
	public class SequenceFlow : FlowElement
	{

		#region Constants: Private

		private const string SourceFlowElementUIdPropertyName = "ID1";
		private const string TargetFlowElementUIdPropertyName = "ID2";
		private const string ExpressionTextPropertyName = "ID3";

		#endregion

		#region Constructors: Protected 

		/// <exclude/>
		protected SequenceFlow(FlowSchema flowSchema, string bpmnElementName) : base(flowSchema, bpmnElementName) {}

		#endregion
		
		#region Constructors: Public

		/// <exclude/>
		public SequenceFlow() : base("SF") {}

		#endregion
		
		#region Properties: Public

		/// <summary>
		/// Alias of the target flow element this flow directs to.
		/// </summary>
		public Guid TargetFlowElementUId { get; set; }

		/// <summary>
		/// Alias of the source flow element this flow leaves from.
		/// </summary>
		public Guid SourceFlowElementUId { get; set; }

		/// <summary>
		/// The text expression associated with conditional flow.
		/// </summary>
		public string ExpressionText { get; internal set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes the flow element read-write properties to the data container.
		/// </summary>
		/// <param name="dataWriter">Data container.</param>
		public override void WriteProperties(DataWriter dataWriter) {
			base.WriteProperties(dataWriter);
			// Empty GUIDs are treated as defaults by the writer's third argument.
			dataWriter.WriteValue(SourceFlowElementUIdPropertyName, SourceFlowElementUId, Guid.Empty);
			dataWriter.WriteValue(TargetFlowElementUIdPropertyName, TargetFlowElementUId, Guid.Empty);
			// An empty expression is not written at all, so unconditional flows carry no
			// expression property.
			if (!StringUtilities.IsNullOrEmpty(ExpressionText)) {
				dataWriter.WriteValue(ExpressionTextPropertyName, ExpressionText, string.Empty);
			}
		}

		/// <summary>
		/// Reads the flow element read-write properties from the data container.
		/// </summary>
		/// <param name="dataReader">Data container.</param>
		public override void ReadProperties(DataReader dataReader) {
			// The reader is positioned on one property per call; this matches its current name
			// against the three keys.
			base.ReadProperties(dataReader);
			string currentName = dataReader.CurrentName;
			if (currentName == SourceFlowElementUIdPropertyName) {
				SourceFlowElementUId = dataReader.GetGuidValue();
			} else if (currentName == TargetFlowElementUIdPropertyName) {
				TargetFlowElementUId = dataReader.GetGuidValue();
			} else if (currentName == ExpressionTextPropertyName) {
				ExpressionText = dataReader.GetStringValue();
			}
		}

		/// <exclude/>
		public override bool Equals(object obj) {
			var sequenceFlowObj = obj as SequenceFlow;
			if (sequenceFlowObj == null) {
				return false;
			}
			// Equality also requires base equality, so the hash code from the base stays
			// consistent with it.
			return base.Equals(obj)
				&& SourceFlowElementUId == sequenceFlowObj.SourceFlowElementUId
				&& TargetFlowElementUId == sequenceFlowObj.TargetFlowElementUId
				&& ExpressionText == sequenceFlowObj.ExpressionText;
		}

		/// <exclude/> 
		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Starts executing the expression associated with the flow.
		/// </summary>
		/// <param name="flowInstanceUId">The unique identifier of the flow element.</param>
		public virtual bool CheckCondition(Guid flowInstanceUId) {
			throw new NotImplementedException();
		}

		#endregion
	}
}
