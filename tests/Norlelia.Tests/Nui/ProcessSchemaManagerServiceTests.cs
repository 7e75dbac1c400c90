/*
 * Runs the process designer's service in-process against the database. Each test saves a minimal
 * process schema into a freshly created package through SaveProcessSchema, calls the service's
 * Post overloads, and removes the schema again in a finally block. The manager's item cache is
 * cleared after each save and removal, so the next GetInstanceByUId loads from the database
 * instead of returning a cached instance. One test also writes process log rows directly into the
 * log tables and checks the per-element counts that the statistic request returns.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;

	/// <summary>
	/// ProcessSchemaManagerService (the process designer's service) in-process with the system user connection.
	/// </summary>
	public class ProcessSchemaManagerServiceTests
	{
		/// <summary>
		/// Plugs the test's shared user connection into the service; every request handler is the
		/// base service's own.
		/// </summary>
		private class Service : ProcessSchemaManagerService
		{
			public override UserConnection UserConnection => NuiApp.UserConnection;
		}

		/// <summary>
		/// Builds a schema in memory with a start event, a terminate event and one sequence flow
		/// between them, then saves it through a manager item in the given package and asserts that
		/// the save succeeded. The returned in-memory schema keeps the element UIds that tests
		/// later use to find elements. Passing isValid false stores a schema that is marked
		/// invalid.
		/// </summary>
		private static ProcessSchema SaveProcessSchema(string name, Guid packageUId, bool isValid = true) {
			UserConnection userConnection = NuiApp.UserConnection;
			ProcessSchemaManager manager = userConnection.ProcessSchemaManager;
			var schema = new ProcessSchema(manager) {
				UId = Guid.NewGuid(), Id = Guid.NewGuid(), Name = name, IsValid = isValid
			};
			var start = new ProcessSchemaStartEvent(schema) { UId = Guid.NewGuid(), Name = "Start1" };
			var end = new ProcessSchemaTerminateEvent(schema) { UId = Guid.NewGuid(), Name = "End1" };
			schema.FlowElements.Add(start);
			schema.FlowElements.Add(end);
			var flow = new ProcessSchemaSequenceFlow(schema, ProcessSchemaEditSequenceFlowType.Sequence) {
				UId = Guid.NewGuid(), Name = "Start1ToEnd1", VisualType = ProcessSchemaSequenceFlowVisualType.Curve
			};
			schema.FlowElements.Add(flow);
			// The flow refers to its ends by UId, so it needs the events' UIds, which are set in
			// their initializers above.
			flow.SourceRefUId = start.UId;
			flow.TargetRefUId = end.UId;
			// The item is created with the schema's own UId, and item and instance point at each
			// other before the save, so the manager stores this instance under that UId.
			var item = (ISchemaManagerItem<ProcessSchema>)manager.CreateSchema(name, null, userConnection, schema.UId,
				false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			Assert.True(manager.SaveSchema(item, userConnection, false, false));
			// Clears the cache so that the service and later reads load the saved schema from the
			// database.
			manager.ClearItems(null, EventArgs.Empty);
			return schema;
		}

		[Fact]
		public void ProcessDesignerReadsSavesAndCountsTheLoggedElements() {
			NuiApp.SetCurrentRequest();
			UserConnection userConnection = NuiApp.UserConnection;
			ProcessSchemaManager manager = userConnection.ProcessSchemaManager;
			// A random 8-hex-digit suffix keeps the schema and package names unique between runs.
			string name = "UsrNuiProcess" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			ProcessSchema schema = SaveProcessSchema(name, packageUId);
			Guid logId = Guid.NewGuid();
			var service = new Service();
			try {
				SchemaResponse<ContractProcessSchema> read = service.Post(new ProcessSchemaRequest { UId = schema.UId });
				Assert.True(read.Success);
				Assert.Contains("Start1ToEnd1", read.Schema.MetaData);
				Assert.Contains("End1", read.Schema.MetaData);

				// The quotes make the replacement hit only the element named End1: inside
				// "Start1ToEnd1" the text End1 follows "To", not a quote, so the flow's name stays
				// the same.
				read.Schema.MetaData = read.Schema.MetaData.Replace("\"End1\"", "\"Finish1\"");
				read.Schema.Resources = null;
				ProcessSchemaResponse saved = service.Post(read.Schema);
				Assert.True(saved.Success, saved.ErrorInfo?.Message + saved.ErrorInfo?.StackTrace);
				// Clears the cache so that the check below sees the schema as the service saved
				// it.
				manager.ClearItems(null, EventArgs.Empty);
				ProcessSchema loaded = manager.GetInstanceByUId(schema.UId);
				// Sorted names show that the rename was stored and that the other two elements
				// were kept unchanged.
				Assert.Equal(new[] { "Finish1", "Start1", "Start1ToEnd1" },
					loaded.FlowElements.Select(element => element.Name).OrderBy(elementName => elementName));

				// The UIds come from the in-memory schema; the rename changed only a name, so
				// these UIds still identify the saved elements.
				Guid startUId = schema.FlowElements.Single(element => element.Name == "Start1").UId;
				Guid endUId = schema.FlowElements.Single(element => element.Name == "End1").UId;
				// One log row with three element rows under it: the start event is logged twice
				// and the terminate event once.
				new Insert(userConnection).Into("SysProcessLog").Set("Id", Column.Parameter(logId)).Execute();
				foreach (Guid elementUId in new[] { startUId, startUId, endUId }) {
					new Insert(userConnection).Into("SysProcessElementLog").Set("Id", Column.Parameter(Guid.NewGuid()))
						.Set("SysProcessId", Column.Parameter(logId))
						.Set("SchemaElementUId", Column.Parameter(elementUId)).Execute();
				}
				ProcessStatisticInfoResponse statistic = service.Post(new ProcessStatisticInfoRequest {
					SysProcessLogId = logId
				});
				Assert.True(statistic.Success);
				// The counts group the element rows by SchemaElementUId, giving start 2 and end 1.
				// The flow was never logged, so the dictionary has exactly two keys.
				Assert.Equal(2, statistic.StatisticInfo[startUId]);
				Assert.Equal(1, statistic.StatisticInfo[endUId]);
				Assert.Equal(2, statistic.StatisticInfo.Count);
			} finally {
				// The element rows refer to the log row through SysProcessId, so they are deleted
				// first.
				new Delete(userConnection).From("SysProcessElementLog").Where("SysProcessId")
					.IsEqual(Column.Parameter(logId)).Execute();
				new Delete(userConnection).From("SysProcessLog").Where("Id").IsEqual(Column.Parameter(logId)).Execute();
				NuiApp.RemoveSchema(schema.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void ProcessSavedWithoutErrorsIsValidAgain() {
			NuiApp.SetCurrentRequest();
			ProcessSchemaManager manager = NuiApp.UserConnection.ProcessSchemaManager;
			string name = "UsrNuiValid" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			ProcessSchema schema = SaveProcessSchema(name, packageUId, isValid: false);
			var service = new Service();
			try {
				// The schema was saved with isValid false, so this read confirms the invalid flag
				// before the round trip.
				Assert.False(manager.GetInstanceByUId(schema.UId).IsValid);
				SchemaResponse<ContractProcessSchema> read = service.Post(new ProcessSchemaRequest { UId = schema.UId });
				read.Schema.Resources = null;

				// Posts the schema back unchanged; a save that reports no errors must store it as
				// valid again.
				ProcessSchemaResponse saved = service.Post(read.Schema);

				Assert.True(saved.Success, saved.ErrorInfo?.Message);
				Assert.False(saved.HasErrors);
				manager.ClearItems(null, EventArgs.Empty);
				Assert.True(manager.GetInstanceByUId(schema.UId).IsValid);
			} finally {
				NuiApp.RemoveSchema(schema.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void LazyPropertiesOfAnElementWithoutThemAreAnEmptySuccess() {
			NuiApp.SetCurrentRequest();
			string name = "UsrNuiLazy" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			ProcessSchema schema = SaveProcessSchema(name, packageUId);
			try {
				Guid startUId = schema.FlowElements.Single(element => element.Name == "Start1").UId;
				// Two cases: the start event, which exists but has no lazy properties, and a
				// random UId that names no element. Both must give a successful answer with an
				// empty list.
				foreach (Guid userTaskUId in new[] { startUId, Guid.NewGuid() }) {
					GetLazyPropertiesResponse response = new Service().Post(new GetLazyPropertiesRequest {
						ProcessSchemaUId = schema.UId,
						UserTaskUId = userTaskUId
					});

					Assert.True(response.Success, response.ErrorInfo?.Message);
					Assert.Empty(response.LazyProperties);
				}
			} finally {
				NuiApp.RemoveSchema(schema.UId, packageUId);
				NuiApp.UserConnection.ProcessSchemaManager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void UnknownProcessSchemaIsNotFound() {
			NuiApp.SetCurrentRequest();

			// ThrowsAny also accepts exceptions derived from ItemNotFoundException.
			Assert.ThrowsAny<ItemNotFoundException>(() => new Service().Post(new ProcessSchemaRequest {
				UId = Guid.NewGuid()
			}));
		}
	}
}
