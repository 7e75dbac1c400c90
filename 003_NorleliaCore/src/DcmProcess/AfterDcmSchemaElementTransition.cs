/*
 * Connects two DCM schema elements through a source id that is stored explicitly, instead of
 * taking the source from the target's container. The source id is read and written as metadata
 * under the key "IP1", next to the target id handled by the base class. Validate accepts a pair
 * only when both ids resolve to elements that share a container. CreateFlowElement runs that check
 * and then builds a conditional sequence flow with a gateway.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Process;

	#region Class: AfterDcmSchemaElementTransition

	[MetaTypeAttribute("{F38307AE-26D6-4E66-AC91-1D07A0E1F252}")]
	[DesignModeProperty(Name = "SourceElementUId", MetaPropertyName = "IP1")]
	public class AfterDcmSchemaElementTransition : DcmSchemaElementTransition
	{
		#region Constants: Private

		/// <summary>
		/// Source element unique id property name.
		/// </summary>
		private const string SourceElementUIdPropertyName = "IP1";

		#endregion

		#region Constructors: Private

		private AfterDcmSchemaElementTransition(AfterDcmSchemaElementTransition source)
			: base(source) {
			// Clone relies on this copy constructor; the base copy constructor already copies
			// ElementUId, so only the source id is set here.
			SourceElementUId = source.SourceElementUId;
		}

		#endregion

		#region Constructors: Public

		public AfterDcmSchemaElementTransition() {
		}

		#endregion

		#region Properties: Public

		/// <inheritdoc />
		public override BaseProcessSchemaElement SourceElement {
			get {
				// Looks the source up by its stored id among the parent schema's elements; the
				// base class derives it from the target's ContainerUId instead.
				return FindElement(SourceElementUId);
			}
		}

		/// <summary>
		/// Source element unique id.
		/// </summary>
		[MetaTypeProperty("{D9BCF2EE-48D9-4060-9AFD-B9E049709C21}")]
		public Guid SourceElementUId {
			get;
			set;
		}

		#endregion

		#region Methods: Protected

		/// <inheritdoc />
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// The base call runs first and handles ElementUId; this branch only picks up the
			// source id key.
			if (reader.CurrentName == SourceElementUIdPropertyName) {
				SourceElementUId = reader.GetGuidValue();
			}
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public override FlowElement CreateFlowElement(FlowSchema flowSchema) {
			CheckIsValid();
			// CheckIsValid throws a ValidateException naming the target when Validate fails, so a
			// gateway flow is only built for a valid pair.
			return flowSchema.CreateConditionalSequenceFlowWithGateway(SourceElement, TargetElement);
		}

		/// <inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Uses the same key that ApplyMetaDataValue reads, so a written transition reloads
			// with its source id.
			writer.WriteValue(SourceElementUIdPropertyName, SourceElementUId, Guid.Empty);
		}

		/// <inheritdoc />
		public override object Clone() {
			return new AfterDcmSchemaElementTransition(this);
		}

		/// <inheritdoc />
		public override bool Validate() {
			// The base check rejects an empty target id, and this rejects an empty source id
			// before any element lookup is done.
			if (!base.Validate() || SourceElementUId.IsEmpty()) {
				return false;
			}
			var sourceElement = SourceElement;
			var targetElement = TargetElement;
			if (sourceElement == null || targetElement == null) {
				return false;
			}
			// Source and target must share the same container.
			return sourceElement.ContainerUId.Equals(targetElement.ContainerUId);
		}

		#endregion
		
	}

	#endregion
}
