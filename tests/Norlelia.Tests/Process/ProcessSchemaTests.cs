/*
 * These tests build one small process schema in code and check it in several forms. They check it
 * as linked schema elements, as a generated flow schema, read back from JSON metadata, saved and
 * reloaded through the schema manager, and generated to C#, compiled and run. BuildSchema is the
 * shared starting point, and the tests that save or compile add the Amount parameter, lanes and a
 * formula body to it. ChooseBranch only evaluates the gateway's conditions against a stored value
 * without running the process. Every condition and formula reads Amount through AmountMacro, which
 * is keyed by AmountParameterUId.
 */
namespace Norlelia.Tests.Process
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Xunit;

	/// <summary>
	/// A process schema with a start event, a formula task, an exclusive gateway with two conditional flows and an
	/// end event: its flow is linked and generated to a flow schema, and the branch the gateway takes follows the
	/// value of the process parameter its conditions read. Formulas are worked out by the script session.
	/// </summary>
	[Collection(CoreSchemas.CoreSchemasApp.DatabaseCollection)]
	public class ProcessSchemaTests
	{
		/// <summary>
		/// Static, so all tests in a run share one UId: the parameters added to schemas, the macros
		/// in conditions and formulas, and the values ChooseBranch stores must all use this same
		/// key to meet.
		/// </summary>
		private static readonly Guid AmountParameterUId = Guid.NewGuid();

		/// <summary>
		/// The parameter's UId is embedded in braces inside the macro, so the macro only resolves
		/// against a parameter or stored value with exactly this UId.
		/// </summary>
		private static string AmountMacro =>
			"[#[IsOwnerSchema:false].[IsSchema:false].[Parameter:{" + AmountParameterUId + "}]#]";

		/// <summary>
		/// Each element gets a fresh UId before it is added, because Link refers to its endpoints
		/// only through their UIds.
		/// </summary>
		private static T Add<T>(ProcessSchema schema, T element, string name) where T : ProcessSchemaFlowElement {
			element.UId = Guid.NewGuid();
			element.Name = name;
			schema.FlowElements.Add(element);
			return element;
		}

		private static ProcessSchemaSequenceFlow Link(ProcessSchema schema, ProcessSchemaFlowNode source,
				ProcessSchemaFlowNode target, string condition = null) {
			// A condition turns the link into a conditional flow; without one it is a plain
			// sequence flow.
			ProcessSchemaSequenceFlow flow = condition == null
				? new ProcessSchemaSequenceFlow(schema, ProcessSchemaEditSequenceFlowType.Sequence)
				: new ProcessSchemaConditionalFlow(schema) { ConditionExpression = condition };
			flow.UId = Guid.NewGuid();
			flow.Name = source.Name + "To" + target.Name;
			schema.FlowElements.Add(flow);
			flow.SourceRefUId = source.UId;
			flow.TargetRefUId = target.UId;
			return flow;
		}

		/// <summary>
		/// The schema has no parameters, no lanes and an empty formula body. From the gateway,
		/// BigEnd is reached when Amount &gt; 5 and SmallEnd when Amount &lt;= 5, so for any
		/// integer exactly one condition is true: 7 reaches BigEnd and 5 reaches SmallEnd.
		/// </summary>
		private static ProcessSchema BuildSchema() {
			var schema = new ProcessSchema(CoreSchemas.CoreSchemasApp.UserConnection.ProcessSchemaManager) {
				UId = Guid.NewGuid(), Id = Guid.NewGuid(), Name = "UsrBranchProcess"
			};
			var start = Add(schema, new ProcessSchemaStartEvent(schema), "Start1");
			var formula = Add(schema, new ProcessSchemaFormulaTask(schema), "Formula1");
			var gateway = Add(schema, new ProcessSchemaExclusiveGateway(schema), "Gateway1");
			var big = Add(schema, new ProcessSchemaTerminateEvent(schema), "BigEnd");
			var small = Add(schema, new ProcessSchemaTerminateEvent(schema), "SmallEnd");
			Link(schema, start, formula);
			Link(schema, formula, gateway);
			Link(schema, gateway, big, AmountMacro + " > 5");
			Link(schema, gateway, small, AmountMacro + " <= 5");
			return schema;
		}

		/// <summary>
		/// This sets the static script session factory, which every later formula evaluation in the
		/// process uses. The amount is stored under a new process UId and the parameter's UId, and
		/// each conditional flow leaving the gateway is evaluated against it. Single throws if no
		/// condition or both conditions come out true. The formula task is not run here, so 3
		/// compares as 3 and gives SmallEnd.
		/// </summary>
		private static string ChooseBranch(ProcessSchema schema, int amount) {
			ScriptEngine.ReplaceCreateSessionDelegate = () => new ScriptSession();
			var processUId = Guid.NewGuid();
			var store = new ProcessParameterMemoryStore();
			store.SetParameterValue(processUId, AmountParameterUId.ToString(), amount);
			var provider = new ProcessParameterValueProvider(null, processUId, null, store);
			var gateway = schema.FlowElements.Single(e => e.Name == "Gateway1");
			// GetFlowElements is used rather than the raw list so that TargetRef resolves to the
			// target element's object.
			return schema.GetFlowElements().OfType<ProcessSchemaConditionalFlow>()
				.Where(flow => flow.SourceRefUId == gateway.UId)
				.Single(flow => provider.EvalExpression<bool>(flow.ConditionExpression))
				.TargetRef.Name;
		}

		/// <summary>
		/// This uses the same write, Read, ReadInto and ReadMetaData sequence as the business rule
		/// round trip. It is wrapped in a "Schema" object and loaded into a new schema bound to the
		/// same manager.
		/// </summary>
		private static ProcessSchema ReadBack(ProcessSchema schema) {
			var writer = new StringWriter();
			using (var dataWriter = new JsonDataWriter(new JsonDataWriterSettings(), writer)) {
				dataWriter.WriteStartObject("Schema");
				schema.WriteMetaData(dataWriter);
				dataWriter.WriteFinishObject();
			}
			var loaded = new ProcessSchema(CoreSchemas.CoreSchemasApp.UserConnection.ProcessSchemaManager);
			using (var dataReader = new JsonDataReader(new StringReader(writer.ToString()))) {
				dataReader.Read();
				dataReader.ReadInto();
				loaded.ReadMetaData(dataReader);
			}
			return loaded;
		}

		/// <summary>
		/// The manager's generator produces the sources, and each source's bytes are written to a
		/// temporary folder named after the schema. They are compiled against every loaded assembly
		/// that is not dynamic and has a file location, taking one assembly per simple name so the
		/// same name is never referenced twice. The assert lists every compiler error if the build
		/// fails.
		/// </summary>
		private static CompilerResults GenerateAndCompile(UserConnection userConnection, ProcessSchema schema) {
			ProcessSchemaManager manager = userConnection.ProcessSchemaManager;
			EntityCollection sources = manager.GetProcessSchemaGenerator(userConnection)
				.GenerateSources(manager.GetSchemaCodeGeneratorResource(schema, schema.Id));
			// CreateDirectory accepts a folder that already exists and WriteAllBytes overwrites
			// files, so a repeated name reuses the folder; the compiling tests add a UId suffix to
			// the schema name.
			string directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), schema.Name)).FullName;
			var files = new Collection<string>();
			foreach (SysSchemaSource source in sources) {
				files.Add(Path.Combine(directory, source.Name));
				File.WriteAllBytes(files.Last(), source.GetBytesValue("Source"));
			}
			var references = new CodeCompilerReferenceCollection(AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).GroupBy(a => a.GetName().Name)
				.Select(g => new CodeCompilerReference(g.First().Location)));
			CompilerResults results = new Norlelia.Core.CodeGeneration.CodeCompiler().CompileSourceFiles(
				new AssemblyName(schema.Name) { Version = new Version(1, 0, 0, 0) }, files, references,
				Path.Combine(directory, schema.Name + ".dll"), 1);
			Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
			return results;
		}

		[Fact]
		public void GatewayTakesTheBranchThatTheParameterValueSelects() {
			ProcessSchema schema = BuildSchema();
			var gateway = (ProcessSchemaFlowNode)schema.FlowElements.Single(e => e.Name == "Gateway1");
			// The targets are sorted by name so the check does not depend on the order in which
			// the flows were added.
			Assert.Equal(new[] { "BigEnd", "SmallEnd" },
				schema.GetTargetFlowNodes(gateway.UId).Select(node => node.Name).OrderBy(name => name));
			Assert.Equal(2, gateway.GetOutgoingsConditionalFlows().Count());
			// The start event has no incoming flow, so it has no source nodes.
			Assert.Empty(schema.GetSourceFlowNodes(schema.FlowElements.Single(e => e.Name == "Start1").UId));
			Assert.Equal("BigEnd", ChooseBranch(schema, 7));
			Assert.Equal("SmallEnd", ChooseBranch(schema, 3));
		}

		[Fact]
		public void FlowSchemaKeepsTheConditionsOfTheGatewayFlows() {
			// The flow schema is generated straight from the unsaved schema. The conditional flows
			// are picked by their BPMN element name, and the first one's source must carry the
			// gateway's element name.
			FlowSchema flowSchema = BuildSchema().DependencyFactory.FlowSchemaGenerator.Generate();
			var conditional = flowSchema.SequenceFlows.Where(flow => flow.BpmnElementName == "CSF").ToList();
			Assert.Equal(2, conditional.Count);
			Assert.All(conditional, flow => Assert.Contains(AmountMacro, flow.ExpressionText));
			Assert.Equal("EG", flowSchema.GetFlowElement(conditional[0].SourceFlowElementUId).BpmnElementName);
		}

		[Fact]
		public void SchemaReadFromItsMetadataKeepsItsFlow() {
			ProcessSchema schema = BuildSchema();
			((ProcessSchemaStartEvent)schema.FlowElements.Single(e => e.Name == "Start1")).IsInterrupting = true;
			ProcessSchema loaded = ReadBack(schema);
			// The element types must match one for one and in the same order, not just as a set.
			Assert.Equal(schema.FlowElements.Select(e => e.GetType()), loaded.FlowElements.Select(e => e.GetType()));
			var gateway = loaded.FlowElements.Single(e => e.Name == "Gateway1");
			// Both sides are sorted so the check does not rely on the order in which the flows are
			// read back.
			Assert.Equal(new[] { AmountMacro + " <= 5", AmountMacro + " > 5" },
				((ProcessSchemaFlowNode)gateway).GetOutgoingsConditionalFlows().Select(f => f.ConditionExpression)
					.OrderBy(c => c));
			// The read-back conditions still work: 9 > 5 gives BigEnd.
			Assert.Equal("BigEnd", ChooseBranch(loaded, 9));
			Assert.True(((ProcessSchemaStartEvent)loaded.FlowElements.Single(e => e.Name == "Start1")).IsInterrupting);
		}

		[Fact]
		public void StartSignalThatWaitsForNoRecordChangeKeepsItWhenReadFromItsMetadata() {
			ProcessSchema schema = BuildSchema();
			// The signal is added without any links, so only its WaitingEntitySignal and
			// EntitySignal values are round-tripped, including the None change type.
			Add(schema, new ProcessSchemaStartSignalEvent(schema) {
				WaitingEntitySignal = true, EntitySignal = EntityChangeType.None
			}, "StartSignal1");
			ProcessSchema loaded = ReadBack(schema);
			var signal = (ProcessSchemaStartSignalEvent)loaded.FlowElements.Single(e => e.Name == "StartSignal1");
			Assert.True(signal.WaitingEntitySignal);
			Assert.Equal(EntityChangeType.None, signal.EntitySignal);
		}

		[Fact]
		public void InvalidFormulaIsReportedAndValidFormulaPasses() {
			// This uses the same script session factory as ChooseBranch. "2 * 21" passes as an
			// int, an incomplete "2 *" throws with its text kept in Expression, and a string
			// literal throws because it is not an int.
			ScriptEngine.ReplaceCreateSessionDelegate = () => new ScriptSession();
			var provider = new ProcessParameterValueProvider(null, Guid.NewGuid(), null, new ProcessParameterMemoryStore());
			provider.ValidateExpression("2 * 21", typeof(int));
			var error = Assert.Throws<ValidateExpressionException>(() => provider.ValidateExpression("2 *", typeof(int)));
			Assert.Equal("2 *", error.Expression);
			Assert.Throws<ValidateExpressionException>(() => provider.ValidateExpression("\"text\"", typeof(int)));
		}

		[Fact]
		public void SavedAndLoadedSchemaIsGeneratedCompiledAndRunTakingTheBranchOfTheParameter() {
			UserConnection userConnection = CoreSchemas.CoreSchemasApp.UserConnection;
			ProcessSchemaManager manager = userConnection.ProcessSchemaManager;
			ProcessSchema schema = BuildSchema();
			// A UId suffix keeps the package, temporary folder and assembly distinct between runs.
			schema.Name = "UsrBranchProcess" + schema.UId.ToString("N").Substring(0, 8);
			schema.Parameters.Add(new ProcessSchemaParameter(schema) {
				UId = AmountParameterUId, Name = "Amount",
				DataValueType = userConnection.DataValueTypeManager.GetInstanceByName("Integer")
			});
			var laneSet = new ProcessSchemaLaneSet(schema) { UId = Guid.NewGuid(), Name = "LaneSet1" };
			var lane = new ProcessSchemaLane(schema) { UId = Guid.NewGuid(), Name = "Lane1" };
			schema.LaneSets.Add(laneSet);
			laneSet.Lanes.Add(lane);
			// Only flow nodes get a container lane; the sequence flows are filtered out by OfType.
			foreach (ProcessSchemaFlowNode node in schema.FlowElements.OfType<ProcessSchemaFlowNode>()) {
				node.ContainerUId = lane.UId;
			}
			var formula = (ProcessSchemaFormulaTask)schema.FlowElements.Single(e => e.Name == "Formula1");
			// The formula writes its result back into Amount, so a run doubles Amount before the
			// gateway reads it.
			formula.ResultParameterMetaPath = AmountParameterUId.ToString();
			formula.Body = AmountMacro + " * 2";
			Guid packageUId = Guid.NewGuid();
			new Insert(userConnection).Into("SysPackage").Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(schema.Name + "Package"))
				.Set("SysWorkspaceId", Column.Parameter(userConnection.AppConnection.WorkspaceId)).Execute();
			var item = (ISchemaManagerItem<ProcessSchema>)manager.CreateSchema(schema.Name, null, userConnection,
				schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			// The save must report success. After the cache is cleared, the schema is fetched
			// again by UId and its element count is compared with the original.
			Assert.True(manager.SaveSchema(item, userConnection, false, false));
			manager.ClearItems(null, EventArgs.Empty);
			ProcessSchema loaded = manager.GetInstanceByUId(schema.UId);
			Assert.Equal(schema.FlowElements.Count, loaded.FlowElements.Count);
			CompilerResults results = GenerateAndCompile(userConnection, loaded);
			// The compiled process class is found by the schema's name.
			Type processType = results.CompiledAssembly.GetTypes().Single(t => t.Name == loaded.Name);
			// The class holds the queue of its elements, not only an embedded process's class does.
			Assert.NotNull(processType.GetMethod("ProcessQueue", BindingFlags.Instance | BindingFlags.NonPublic
				| BindingFlags.DeclaredOnly));
			// Creates the compiled process, sets Amount, runs it and returns whichever terminate
			// end was executed. The formula runs first here: Run(3) doubles to 6 > 5 and reaches
			// BigEnd, which ChooseBranch(3) would not, and Run(2) doubles to 4 <= 5 and reaches
			// SmallEnd.
			string Run(int amount) {
				var process = (Norlelia.Core.Process.Process)Activator.CreateInstance(processType, userConnection);
				processType.GetProperty("Amount").SetValue(process, amount);
				process.Execute(userConnection);
				return new[] { "BigEnd", "SmallEnd" }
					.Single(name => ((ProcessFlowElement)processType.GetProperty(name).GetValue(process)).IsExecuted);
			}
			Assert.Equal("BigEnd", Run(3));
			Assert.Equal("SmallEnd", Run(2));
		}

		[Fact]
		public void SchemaWithALaneSetInsideALaneIsGeneratedAndCompiled() {
			UserConnection userConnection = CoreSchemas.CoreSchemasApp.UserConnection;
			ProcessSchema schema = BuildSchema();
			schema.Name = "UsrLanesProcess" + schema.UId.ToString("N").Substring(0, 8);
			schema.Parameters.Add(new ProcessSchemaParameter(schema) {
				UId = AmountParameterUId, Name = "Amount",
				DataValueType = userConnection.DataValueTypeManager.GetInstanceByName("Integer")
			});
			var formula = (ProcessSchemaFormulaTask)schema.FlowElements.Single(e => e.Name == "Formula1");
			formula.ResultParameterMetaPath = AmountParameterUId.ToString();
			formula.Body = AmountMacro + " * 2";
			var laneSet = new ProcessSchemaLaneSet(schema) { UId = Guid.NewGuid(), Name = "LaneSet1" };
			var lane = new ProcessSchemaLane(schema) { UId = Guid.NewGuid(), Name = "Lane1" };
			// The inner lane set hangs under Lane1 through both ParentLane and ChildLaneSet. Both
			// lane sets are added to the schema, and every node is then placed in the nested
			// Lane2.
			var innerLaneSet = new ProcessSchemaLaneSet(schema) { UId = Guid.NewGuid(), Name = "LaneSet2", ParentLane = lane };
			var innerLane = new ProcessSchemaLane(schema) { UId = Guid.NewGuid(), Name = "Lane2" };
			lane.ChildLaneSet = innerLaneSet;
			schema.LaneSets.Add(laneSet);
			laneSet.Lanes.Add(lane);
			schema.LaneSets.Add(innerLaneSet);
			innerLaneSet.Lanes.Add(innerLane);
			foreach (ProcessSchemaFlowNode node in schema.FlowElements.OfType<ProcessSchemaFlowNode>()) {
				node.ContainerUId = innerLane.UId;
			}
			// The only check is the no-errors assert inside GenerateAndCompile.
			GenerateAndCompile(userConnection, schema);
		}
	}
}
