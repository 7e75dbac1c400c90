/*
 * Registers a fixed set of designer element kinds, each under a constant identifier and a name,
 * with the element class stored as the item's instance. CreateItemCollection builds this set when
 * the base manager asks for it. CreateInstanceByName then looks up an item by name and builds its
 * element class through reflection for a given process schema. It also stamps the element with a
 * fresh identifier, the kind's identifier and the schema it was created in.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaElementManager

	/// <summary>
	/// Manager of the kinds of elements of the process designer: it creates elements of a kind for
	/// a process schema.
	/// </summary>
	public class ProcessSchemaElementManager : Manager<ProcessSchemaElementManagerItem, Type>
	{

		#region Fields: Public

		public static readonly Guid SequenceFlowUId = new Guid("{0D6F6B48-7E9E-4A51-9F8A-1B6D8E4C2A01}");
		public static readonly Guid ConditionalFlowUId = new Guid("{1E7A7C59-8FAF-4B62-A09B-2C7E9F5D3B12}");
		public static readonly Guid DefaultFlowUId = new Guid("{2F8B8D6A-90B0-4C73-B1AC-3D8FA06E4C23}");
		public static readonly Guid StartEventUId = new Guid("{3A9C9E7B-A1C1-4D84-82BD-4E9FB17F5D34}");
		public static readonly Guid TerminateEventUId = new Guid("{4BAD0F8C-B2D2-4E95-93CE-5FA0C2806E45}");
		public static readonly Guid LaneSetUId = new Guid("{5CBE109D-C3E3-4FA6-A4DF-60B1D3917F56}");
		public static readonly Guid LaneUId = new Guid("{6DCF21AE-D4F4-40B7-B5E0-71C2E4A28067}");
		public static readonly Guid ScriptTaskUId = new Guid("{7ED032BF-E505-41C8-86F1-82D3F5B39178}");
		public static readonly Guid UserTaskUId = new Guid("{8FE143C0-F616-42D9-97A2-93E406C4A289}");
		public static readonly Guid ExclusiveGatewayUId = new Guid("{90F254D1-0727-43EA-A8B3-A4F517D5B39A}");

		#endregion

		#region Fields: Private

		/// <summary>
		/// Set by CreateItemCollection before any AddItem call, because AddItem writes into it.
		/// </summary>
		private ManagerItemCollection<ProcessSchemaElementManagerItem> _collection;

		#endregion

		#region Methods: Private

		private void AddItem(Guid uid, string name, Type elementType, ProcessSchemaElementManagerItemKind kind) {
			// UId and RealUId hold the same value for every kind registered here.
			_collection.Add(new ProcessSchemaElementManagerItem {
				UId = uid,
				RealUId = uid,
				Name = name,
				Instance = elementType,
				Kind = kind
			});
		}

		#endregion

		#region Methods: Protected

		protected override IManagerItemCollection<IManagerItem> CreateItemCollection() {
			_collection = new ManagerItemCollection<ProcessSchemaElementManagerItem>();
			AddItem(SequenceFlowUId, "SequenceFlow", typeof(ProcessSchemaSequenceFlow),
				ProcessSchemaElementManagerItemKind.SequenceFlow);
			AddItem(ConditionalFlowUId, "ConditionalFlow", typeof(ProcessSchemaConditionalFlow),
				ProcessSchemaElementManagerItemKind.ConditionalFlow);
			AddItem(DefaultFlowUId, "DefaultFlow", typeof(ProcessSchemaDefaultFlow),
				ProcessSchemaElementManagerItemKind.DefaultFlow);
			AddItem(StartEventUId, "StartEvent", typeof(ProcessSchemaStartEvent),
				ProcessSchemaElementManagerItemKind.Event);
			AddItem(TerminateEventUId, "TerminateEvent", typeof(ProcessSchemaTerminateEvent),
				ProcessSchemaElementManagerItemKind.Event);
			AddItem(LaneSetUId, "LaneSet", typeof(ProcessSchemaLaneSet), ProcessSchemaElementManagerItemKind.LaneSet);
			AddItem(LaneUId, "Lane", typeof(ProcessSchemaLane), ProcessSchemaElementManagerItemKind.Lane);
			AddItem(ScriptTaskUId, "ScriptTask", typeof(ProcessSchemaScriptTask), ProcessSchemaElementManagerItemKind.Task);
			AddItem(UserTaskUId, "UserTask", typeof(ProcessSchemaUserTask), ProcessSchemaElementManagerItemKind.UserTask);
			AddItem(ExclusiveGatewayUId, "ExclusiveGateway", typeof(ProcessSchemaExclusiveGateway),
				ProcessSchemaElementManagerItemKind.Gateway);
			return _collection;
		}

		/// <summary>
		/// The item's instance is the element type itself, not an element; elements are built later
		/// by CreateInstanceByName.
		/// </summary>
		protected override Type InitializeInstance(ProcessSchemaElementManagerItem item) {
			return item.Instance;
		}

		protected override Type InitializeSafeInstance(ProcessSchemaElementManagerItem item) {
			return item.Instance;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates an element of the kind with the given name for <paramref name="processSchema"/>.
		/// </summary>
		public T CreateInstanceByName<T>(ProcessSchema processSchema, string name) where T : ProcessSchemaBaseElement {
			ProcessSchemaElementManagerItem item = GetItemByName(name);
			// Prefers a public constructor that takes only a process schema. A type without one
			// falls back to a constructor matched on a process schema plus a flow type, which is
			// given the plain sequence type.
			System.Reflection.ConstructorInfo constructor = item.Instance.GetConstructor(new[] { typeof(ProcessSchema) });
			// The cast to T throws if the registered type does not derive from T.
			var element = constructor != null
				? (T)constructor.Invoke(new object[] { processSchema })
				: (T)Activator.CreateInstance(item.Instance, processSchema, ProcessSchemaEditSequenceFlowType.Sequence);
			// Each call assigns a new identifier, so elements made by separate calls get distinct
			// identifiers.
			element.UId = Guid.NewGuid();
			element.ManagerItemUId = item.UId;
			// Recording the schema here makes IsInherited false for the element within that
			// schema. processSchema must not be null, because its UId is read here.
			element.CreatedInSchemaUId = processSchema.UId;
			return element;
		}

		#endregion

	}

	#endregion

}
