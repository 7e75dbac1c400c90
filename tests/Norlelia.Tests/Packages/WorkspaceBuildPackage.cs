namespace Norlelia.Tests.Packages
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using ClientUnitSchema = Norlelia.Core.ClientUnitSchema;
	using Norlelia.Nui.ServiceModel.WebService;

	/// <summary>
	/// A package of the workspace with a source code schema (the body given) and a process schema, and beside it a
	/// package with only a client module, saved through the program's managers; <see cref="Build"/> is the designers'
	/// compile (ManagerService, SchemaDesignerRequest { BuildWorkspace = true }). Dispose removes the packages and
	/// what a build stored (SysWorkspace.AssemblyData, SysWorkspaceModule), as a new database has the workspace.
	/// </summary>
	internal sealed class WorkspaceBuildPackage : IDisposable
	{
		private readonly string _name = "UsrBuild" + Guid.NewGuid().ToString("N").Substring(0, 8);

		private class Service : ManagerService
		{
			public override UserConnection UserConnection => TestApp.UserConnection;
		}

		private static UserConnection UserConnection => TestApp.UserConnection;

		/// <summary>
		/// Saves the packages; the process schema given (not saved yet) or else one that goes from its start to its end.
		/// </summary>
		public WorkspaceBuildPackage(string body, ProcessSchema process = null) {
			Guid packageUId = CreatePackage(_name + "Package");
			SourceCodeSchemaManager sourceCodeManager = UserConnection.SourceCodeSchemaManager;
			var sourceCode = (ISchemaManagerItem<SourceCodeSchema>)sourceCodeManager.CreateSchema(_name + "Code", null,
				UserConnection, Guid.NewGuid(), true);
			sourceCode.PackageUId = packageUId;
			sourceCode.Instance.Body = body;
			sourceCodeManager.SaveSchema(sourceCode, UserConnection, true, false);
			ProcessSchemaManager processManager = UserConnection.ProcessSchemaManager;
			Process = process ?? CreateProcess(_name + "Process");
			var processItem = (ISchemaManagerItem<ProcessSchema>)processManager.CreateSchema(Process.Name, null,
				UserConnection, Process.UId, false);
			processItem.Instance = Process;
			Process.ManagerItem = processItem;
			processItem.PackageUId = packageUId;
			processManager.SaveSchema(processItem, UserConnection, false, false);
			var clientUnitManager = (ClientUnitSchemaManager)UserConnection.GetSchemaManager("ClientUnitSchemaManager");
			var clientUnit = (ISchemaManagerItem<ClientUnitSchema>)clientUnitManager.CreateSchema(_name + "Module", null,
				UserConnection, Guid.NewGuid(), true);
			clientUnit.PackageUId = CreatePackage(_name + "ClientPackage");
			clientUnit.Instance.Body = "define(\"" + _name + "Module\", [], function() { return {}; });";
			clientUnitManager.SaveSchema(clientUnit, UserConnection, true, false);
		}

		public ProcessSchema Process { get; }

		private static Guid CreatePackage(string name) {
			Guid packageUId = Guid.NewGuid();
			new Insert(UserConnection).Into("SysPackage").Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(name))
				.Set("SysWorkspaceId", Column.Parameter(UserConnection.AppConnection.WorkspaceId)).Execute();
			return packageUId;
		}

		private static ProcessSchema CreateProcess(string name) {
			var schema = new ProcessSchema(UserConnection.ProcessSchemaManager) {
				UId = Guid.NewGuid(), Id = Guid.NewGuid(), Name = name
			};
			var laneSet = new ProcessSchemaLaneSet(schema) { UId = Guid.NewGuid(), Name = "LaneSet1" };
			var lane = new ProcessSchemaLane(schema) { UId = Guid.NewGuid(), Name = "Lane1" };
			schema.LaneSets.Add(laneSet);
			laneSet.Lanes.Add(lane);
			var start = new ProcessSchemaStartEvent(schema) { UId = Guid.NewGuid(), Name = "Start1", ContainerUId = lane.UId };
			var end = new ProcessSchemaTerminateEvent(schema) { UId = Guid.NewGuid(), Name = "End1", ContainerUId = lane.UId };
			var flow = new ProcessSchemaSequenceFlow(schema, ProcessSchemaEditSequenceFlowType.Sequence) {
				UId = Guid.NewGuid(), Name = "Start1ToEnd1"
			};
			schema.FlowElements.Add(start);
			schema.FlowElements.Add(end);
			schema.FlowElements.Add(flow);
			flow.SourceRefUId = start.UId;
			flow.TargetRefUId = end.UId;
			return schema;
		}

		/// <summary>
		/// The designers' compile of the workspace.
		/// </summary>
		public static SchemaDesignerResponse Build() {
			return new Service().Post(new SchemaDesignerRequest { BuildWorkspace = true });
		}

		/// <summary>
		/// Clears what a build stored for the workspace.
		/// </summary>
		public static void ClearBuild() {
			new Update(UserConnection, "SysWorkspace").Set("AssemblyData", Column.Parameter(null, "Binary"))
				.Where("Id").IsEqual(Column.Parameter(UserConnection.AppConnection.WorkspaceId)).Execute();
			new Delete(UserConnection).From("SysWorkspaceModule").Where("SysWorkspaceId")
				.IsEqual(Column.Parameter(UserConnection.AppConnection.WorkspaceId)).Execute();
		}

		public void Dispose() {
			ClearBuild();
			var schemas = (Select)new Select(UserConnection).Column("SysSchema", "Id").From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysPackage", "Name").IsLike(Column.Parameter(_name + "%"));
			new Delete(UserConnection).From("SysSchemaContent").Where("SysSchemaId").In(schemas).Execute();
			new Delete(UserConnection).From("SysSchema").Where("Id").In(schemas).Execute();
			new Delete(UserConnection).From("SysPackage").Where("Name").IsLike(Column.Parameter(_name + "%")).Execute();
			UserConnection.SourceCodeSchemaManager.Clear();
			UserConnection.ProcessSchemaManager.Clear();
			UserConnection.GetSchemaManager("ClientUnitSchemaManager").Clear();
		}
	}
}
