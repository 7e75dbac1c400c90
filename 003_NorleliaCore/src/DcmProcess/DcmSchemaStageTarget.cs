/*
 * Holds the stage identifiers that a case may move to. They are stored in metadata as a collection
 * of Guid strings under the name "targets".
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	/// <summary>
	/// Represents process schema element of possible targets for dynamic case transition.
	/// </summary>
	public class DcmSchemaStageTarget : MetaItem
	{
		#region Constants: Private

		private const string TargetsPropertyName = "targets";

		#endregion

		#region Constructors: Private

		private DcmSchemaStageTarget(DcmSchemaStageTarget source) : base(source) {
			// The copy gets its own list, so adding to it leaves the source unchanged.
			Targets = new List<Guid>(source.Targets);
		}

		#endregion

		#region Constructors: Public

		public DcmSchemaStageTarget() {
			Targets = new List<Guid>();
		}

		#endregion

		#region Properties: Public

		public List<Guid> Targets {
			get; set;
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == TargetsPropertyName) {
				// Reading replaces the list rather than appending to it, so reading again does not
				// duplicate targets. Each item must be a valid Guid string, or the Guid
				// constructor throws.
				Targets = new List<Guid>();
				while (reader.ReadNextCollectionItem()) {
					Guid stageUId = new Guid(reader.GetStringValue());
					Targets.Add(stageUId);
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// <see cref="MetaItem.WriteMetaData(DataWriter)" />
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// An empty list writes no collection, and reading then keeps the empty list created by
			// the constructor.
			if (Targets.IsNotEmpty()) {
				writer.WriteStartCollection(TargetsPropertyName);
				var targetUIds = Targets.Select(stageUId => stageUId.ToString()).ToArray();
				writer.WriteValue(targetUIds);
				writer.WriteFinishCollection();
			}
		}

		/// <summary>
		/// <see cref="MetaItem.MetaItemClone()" />
		/// </summary>
		public override object Clone() {
			return new DcmSchemaStageTarget(this);
		}

		#endregion
	}
}
