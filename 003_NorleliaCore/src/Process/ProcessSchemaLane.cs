namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaLane

	/// <summary>
	/// Lane of a pool: the elements placed in it are done by the lane's performer.
	/// </summary>
	[MetaType("{3C8F1A52-7D2B-4E6C-9A13-6E4F5B2D1C55}")]
	public class ProcessSchemaLane : ProcessSchemaParametrizedFlowNode
	{

		#region Fields: Private

		private UserContextCollection _userContexts;

		#endregion

		#region Constructors: Public

		public ProcessSchemaLane() { }

		public ProcessSchemaLane(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaLane(ProcessSchemaLane source) : base(source) {
			IsExpanded = source.IsExpanded;
			foreach (ProcessSchemaUserContext userContext in source.UserContexts) {
				UserContexts.Add((ProcessSchemaUserContext)userContext.Clone());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Pool nested in the lane, or null.
		/// </summary>
		public ProcessSchemaLaneSet ChildLaneSet { get; set; }

		/// <summary>
		/// Whether the lane is drawn expanded.
		/// </summary>
		public bool IsExpanded { get; set; }

		/// <summary>
		/// Contexts (client pages) in which the performer of the lane works.
		/// </summary>
		public UserContextCollection UserContexts {
			get {
				return _userContexts ?? (_userContexts = new UserContextCollection {
					ParentMetaSchema = ParentMetaSchema as MetaSchema
				});
			}
		}

		#endregion

		#region Methods: Protected

		protected override string GetContainerType() {
			return ProcessSchemaContainerType.Pool.ToString();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Gives the lane the user contexts marked as default.
		/// </summary>
		public void AssignDefaultUserContexts(UserConnection userConnection) {
			foreach (UserContextItem item in ProcessSchemaUserContext.ForceGetUserContextItems(userConnection)) {
				if (!item.IsDefault || UserContexts.FindByName(item.Name) != null) {
					continue;
				}
				UserContexts.Add(new ProcessSchemaUserContext {
					UId = Guid.NewGuid(),
					Name = item.Name,
					ClientUnitSchemaUId = item.ClientUnitSchemaUId
				});
			}
		}

		public override void AddToProcessSchema() {
			var laneSet = (ProcessSchemaLaneSet)ProcessSchema.GetBaseElementByUId(ContainerUId);
			laneSet.Lanes.Add(this);
		}

		public override object Clone() {
			return new ProcessSchemaLane(this);
		}

		#endregion

	}

	#endregion

}
