namespace Norlelia.Tests.Process
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.Tests.Packages;
	using Xunit;

	/// <summary>
	/// A process saved into a package of the workspace and built by the designers' compile is run by its name through
	/// the process engine of the next start (<see cref="ProcessEngine.ProcessExecutor"/>): its exclusive gateway takes
	/// the branch that the parameter given selects, on the flow engine that the program's start begins and as the
	/// built class.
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
		/// Start, an exclusive gateway on the parameter Amount, a formula on each branch (Big: Amount * 2 when Amount > 5,
		/// Small: Amount * 3 otherwise), an end; interpretable, as the designer marks a process of these elements.
		/// </summary>
		private static ProcessSchema CreateBranchProcess(UserConnection userConnection) {
			var schema = new ProcessSchema(userConnection.ProcessSchemaManager) {
				UId = Guid.NewGuid(), Id = Guid.NewGuid(), IsInterpretable = true
			};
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
					ResultParameterMetaPath = amount.UId.ToString(), Body = amountMacro + (branch == "Big" ? " * 2" : " * 3")
				}, branch, lane.UId);
				Link(schema, gateway, formula, amountMacro + (branch == "Big" ? " > 5" : " <= 5"));
				Link(schema, formula, end);
			}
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

		private static int RunCompiled(UserConnection userConnection, string name, int amount) {
			return userConnection.ProcessEngine.ProcessExecutor.Execute<int>(name, "Amount",
				new Dictionary<string, string> { ["Amount"] = amount.ToString() });
		}

		[Fact]
		public void BuiltProcessRunsByNameTakingTheBranchOfTheParameter() {
			ProcessSchema schema = CreateBranchProcess(TestApp.UserConnection);
			using (new WorkspaceBuildPackage("namespace Norlelia.Configuration { public class UsrRunHelper { } }", schema)) {
				var response = WorkspaceBuildPackage.Build();
				Assert.True(response.Success, response.ErrorInfo?.Message);
				UserConnection userConnection = TestApp.StartAnother().SystemUserConnection;
				Assert.Equal("Big", RunBranch(userConnection, schema.Name, 7));
				Assert.Equal("Small", RunBranch(userConnection, schema.Name, 5));
				// On the flow engine the run with a result answers the value the process left in its parameter.
				Assert.Equal(14, userConnection.ProcessEngine.ProcessExecutor.Execute<int>(schema.Name, "Amount",
					new Dictionary<string, string> { ["Amount"] = "7" }));
				// Forced to compile, the same process runs as the built class of the workspace assembly.
				userConnection.ProcessSchemaManager.GetInstanceByName(schema.Name).UseForceCompile = true;
				Assert.Equal(14, RunCompiled(userConnection, schema.Name, 7));
				Assert.Equal(15, RunCompiled(userConnection, schema.Name, 5));
				var error = Assert.Throws<ItemNotFoundException>(() =>
					userConnection.ProcessEngine.ProcessExecutor.Execute("UsrNoSuchProcess"));
				Assert.Contains("ProcessSchemaNotFoundBy.Name", error.Message);
			}
		}
	}
}
