namespace Norlelia.Tests.Process
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Xunit;

	/// <summary>
	/// A process saved into a package of the workspace is run by its name through the process engine of the program
	/// (<see cref="ProcessEngine.ProcessExecutor"/>): its exclusive gateway takes the branch that the parameter given
	/// selects, on the flow engine that the program's start begins.
	/// </summary>
	[Collection(CoreSchemas.CoreSchemasApp.DatabaseCollection)]
	public class ProcessExecutorTests
	{
		private static T Add<T>(ProcessSchema schema, T element, string name, Guid laneUId) where T : ProcessSchemaFlowNode {
			element.UId = Guid.NewGuid();
			element.Name = name;
			element.ContainerUId = laneUId;
			schema.FlowElements.Add(element);
			return element;
		}

		private static void Link(ProcessSchema schema, ProcessSchemaFlowNode source, ProcessSchemaFlowNode target,
				string condition = null) {
			ProcessSchemaSequenceFlow flow = condition == null
				? new ProcessSchemaSequenceFlow(schema, ProcessSchemaEditSequenceFlowType.Sequence)
				: new ProcessSchemaConditionalFlow(schema) { ConditionExpression = condition };
			flow.UId = Guid.NewGuid();
			flow.Name = source.Name + "To" + target.Name;
			flow.SourceRefUId = source.UId;
			flow.TargetRefUId = target.UId;
			schema.FlowElements.Add(flow);
		}

		/// <summary>
		/// Start, an exclusive gateway on the parameter Amount, a formula on each branch (Big when Amount > 5, Small
		/// otherwise), an end; saved by the process schema manager into a new package of the workspace.
		/// </summary>
		internal static ProcessSchema SaveBranchProcess(UserConnection userConnection, Guid packageUId) {
			ProcessSchemaManager manager = userConnection.ProcessSchemaManager;
			var schema = new ProcessSchema(manager) { UId = Guid.NewGuid(), Id = Guid.NewGuid(), IsInterpretable = true };
			schema.Name = "UsrBranchRun" + schema.UId.ToString("N").Substring(0, 8);
			DataValueType integer = userConnection.DataValueTypeManager.GetInstanceByName("Integer");
			var amount = new ProcessSchemaParameter(schema) { UId = Guid.NewGuid(), Name = "Amount", DataValueType = integer };
			schema.Parameters.Add(amount);
			var laneSet = new ProcessSchemaLaneSet(schema) { UId = Guid.NewGuid(), Name = "LaneSet1" };
			var lane = new ProcessSchemaLane(schema) { UId = Guid.NewGuid(), Name = "Lane1" };
			schema.LaneSets.Add(laneSet);
			laneSet.Lanes.Add(lane);
			string amountMacro = "[#[IsOwnerSchema:false].[IsSchema:false].[Parameter:{" + amount.UId + "}]#]";
			var start = Add(schema, new ProcessSchemaStartEvent(schema), "Start1", lane.UId);
			var gateway = Add(schema, new ProcessSchemaExclusiveGateway(schema), "Gateway1", lane.UId);
			var end = Add(schema, new ProcessSchemaTerminateEvent(schema), "End1", lane.UId);
			Link(schema, start, gateway);
			foreach (string branch in new[] { "Big", "Small" }) {
				var formula = Add(schema, new ProcessSchemaFormulaTask(schema) {
					ResultParameterMetaPath = amount.UId.ToString(), Body = amountMacro + " * 2"
				}, branch, lane.UId);
				Link(schema, gateway, formula, amountMacro + (branch == "Big" ? " > 5" : " <= 5"));
				Link(schema, formula, end);
			}
			new Insert(userConnection).Into("SysPackage").Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(schema.Name + "Package"))
				.Set("SysWorkspaceId", Column.Parameter(userConnection.AppConnection.WorkspaceId)).Execute();
			var item = (ISchemaManagerItem<ProcessSchema>)manager.CreateSchema(schema.Name, null, userConnection,
				schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			Assert.True(manager.SaveSchema(item, userConnection, false, false));
			return schema;
		}

		private static string RunBranch(UserConnection userConnection, string name, int amount) {
			ProcessDescriptor descriptor = userConnection.ProcessEngine.ProcessExecutor.Execute(name,
				new Dictionary<string, string> { ["Amount"] = amount.ToString() });
			Assert.Equal(ProcessStatus.Done, descriptor.ProcessStatus);
			ProcessComponentSet process = ProcessServiceProvider.GetInstance().FlowEngineStateService
				.GetProcessComponentSet(descriptor.UId);
			return process.FlowElements.Values.SelectMany(elements => elements)
				.Single(element => element.IsExecuted && (element.Name == "Big" || element.Name == "Small")).Name;
		}

		[Fact]
		public void SavedProcessRunsByNameTakingTheBranchOfTheParameter() {
			UserConnection userConnection = TestApp.UserConnection;
			ProcessSchema schema = SaveBranchProcess(userConnection, Guid.NewGuid());
			Assert.Equal("Big", RunBranch(userConnection, schema.Name, 7));
			Assert.Equal("Small", RunBranch(userConnection, schema.Name, 5));
			var error = Assert.Throws<ItemNotFoundException>(() =>
				userConnection.ProcessEngine.ProcessExecutor.Execute("UsrNoSuchProcess"));
			Assert.Contains("ProcessSchemaNotFoundBy.Name", error.Message);
		}
	}
}
