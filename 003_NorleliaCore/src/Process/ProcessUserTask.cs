namespace Norlelia.Core.Process
{
	using System.IO;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	/// <summary>
	/// User task server process element.
	/// </summary>
	public class ProcessUserTask : ProcessActivity
	{

		#region Constructors: Public

		public ProcessUserTask(UserConnection userConnection) : base(userConnection) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Human task schema manager code.
		/// </summary>
		public override string SchemaManagerName {
			get {
				return SchemaManager.Name;
			}
		}

		/// <summary>
		/// Human task schema manager instance.
		/// </summary>
		public override ISchemaManager SchemaManager {
			get {
				return UserConnection.ProcessUserTaskSchemaManager;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void AfterInternalExecute() {
			base.AfterInternalExecute();
			// Results are written back to the process only in flow engine mode and only after a
			// successful run.
			if (UseFlowEngineMode && ExecutionResult) {
				WriteProcessParameters();
			}
		}

		/// <summary>
		/// Script execution on after saving human task activity.
		/// </summary>
		/// <param name="activity">Human task activity instance.</param>
		protected virtual void AfterActivitySaveScriptExecute(Entity activity) {
		}

		/// <inheritdoc cref="ProcessElement.WritePropertiesData(DataWriter, bool)"/>
		public override void WritePropertiesData(DataWriter writer, bool writeFlowElements = true) {
			// Only an exact ProcessUserTask wraps its properties in an object named after the
			// element; subclasses write them unwrapped or wrap them themselves.
			bool writeWrappedWithTypeName = GetType() == typeof(ProcessUserTask);
			if (writeWrappedWithTypeName) {
				writer.WriteStartObject(Name);
			}
			base.WritePropertiesData(writer, writeFlowElements);
			if (writeWrappedWithTypeName) {
				writer.WriteFinishObject();
			}
		}

		/// <inheritdoc cref="ProcessElement.GetPropertiesData(bool)"/>
		public override string GetPropertiesData(bool writeFlowElements = true) {
			var sb = new StringBuilder();
			// Default values are left out to keep the JSON short.
			var settings = new JsonDataWriterSettings{
				WriteDefValues = false
			};
			// Disposing the writer before reading the builder makes sure all output has been
			// flushed.
			using (var jdw = new JsonDataWriter(settings, new StringWriter(sb))) {
				WritePropertiesData(jdw, writeFlowElements);
			}
			return sb.ToString();
		}

		#endregion
		
	}
}
