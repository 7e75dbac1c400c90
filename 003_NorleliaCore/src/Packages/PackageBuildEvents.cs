namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.CodeDom.Compiler;

	/// <summary>
	/// Base finish event arguments.
	/// </summary>
	public class BaseFinishEventArgs : EventArgs
	{
		internal BaseFinishEventArgs(bool success) {
			Success = success;
		}

		/// <summary>
		/// Is step finished successfully.
		/// </summary>
		public bool Success { get; private set; }
	}

	#region Class BuildStepStartEventArgs: class - arguments of step start event.

	/// <summary>
	/// Arguments of step start event.
	/// </summary>
	public class BuildStepStartEventArgs : EventArgs
	{

		#region Constructors: Internall

		/// <param name="stepIndex">Step start event index.</param>
		/// <param name="tasks">Collection of modules tasks.</param>
		internal BuildStepStartEventArgs(int stepIndex, IEnumerable<ModuleDescriptor> tasks) {
			StepIndex = stepIndex;
			// Copies the tasks into a read-only list, so later changes to the source sequence do
			// not show up in the event.
			Modules = new List<ModuleDescriptor>(tasks).AsReadOnly();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Step start event index.
		/// </summary>
		public int StepIndex { get; private set; }

		/// <summary>
		/// Collection of modules tasks.
		/// </summary>
		public IList<ModuleDescriptor> Modules { get; private set; }

		#endregion

	}

	#endregion

	#region Class BuildStepFinishEventArgs: class - arguments of step finish event.

	/// <summary>
	/// Arguments of step finish event.
	/// </summary>
	public class BuildStepFinishEventArgs : BaseFinishEventArgs
	{

		#region Constructors: Internall

		/// <param name="stepIndex">Step finish event index.</param>
		/// <param name="success">Error flag.</param>
		internal BuildStepFinishEventArgs(int stepIndex, bool success)
			: base(success) {
			StepIndex = stepIndex;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Step finish event index.
		/// </summary>
		public int StepIndex { get; private set; }

		#endregion

	}

	#endregion

	#region Class ModuleBuildStartEventArgs: class - arguments of start event of the assembly building.

	/// <summary>
	/// Arguments of start event of the assembly building.
	/// </summary>
	public class ModuleBuildStartEventArgs : EventArgs
	{

		#region Constructors: Internal

		internal ModuleBuildStartEventArgs(ModuleDescriptor moduleDescriptor) {
			ModuleDescriptor = moduleDescriptor;
		}

		#endregion

		#region Properties: Public

		public ModuleDescriptor ModuleDescriptor { get; private set; }

		#endregion

	}

	#endregion

	#region Class ModuleBuildFinishEventArgs: class - arguments of finish event of the assembly building.

	/// <summary>
	/// Arguments of finish event of the assembly building.
	/// </summary>
	public class ModuleBuildFinishEventArgs : BaseFinishEventArgs
	{

		#region Constructors: Internal

		internal ModuleBuildFinishEventArgs(ModuleDescriptor moduleDescriptor, bool success)
			: base(success) {
			ModuleDescriptor = moduleDescriptor;
		}

		#endregion

		#region Properties: Public

		public ModuleDescriptor ModuleDescriptor { get; private set; }

		#endregion

	}

	#endregion

	#region Class FetchModuleSourcesStartEventArgs: class - arguments of source file loading process start events.

	/// <summary>
	/// Arguments of source file loading process start events.
	/// </summary>
	public class FetchModuleSourcesStartEventArgs : EventArgs
	{

		#region Constructors: Internal

		internal FetchModuleSourcesStartEventArgs(ModuleDescriptor moduleDescriptor) {
			ModuleDescriptor = moduleDescriptor;
		}

		#endregion

		#region Properties: Public

		public ModuleDescriptor ModuleDescriptor { get; private set; }

		#endregion

	}

	#endregion

	#region Class FetchModuleSourcesFinishEventArgs: class - arguments of source file loading process finish events.

	/// <summary>
	/// Arguments of source file loading process finish events.
	/// </summary>
	public class FetchModuleSourcesFinishEventArgs : BaseFinishEventArgs
	{

		#region Constructor: Internal

		/// <summary>
		/// Failure form: Success is always false and an exception is required.
		/// </summary>
		internal FetchModuleSourcesFinishEventArgs(ModuleDescriptor moduleDescriptor, Exception exception)
			: base(false) {
			if (exception == null) {
				throw new ArgumentNullException("exception");
			}
			ModuleDescriptor = moduleDescriptor;
			Exception = exception;
		}

		/// <summary>
		/// Success form: Success is always true, Exception stays null, and the file paths are
		/// required.
		/// </summary>
		internal FetchModuleSourcesFinishEventArgs(ModuleDescriptor moduleDescriptor, IEnumerable<string> sourceFilePathes)
			: base(true) {
			if (sourceFilePathes == null) {
				throw new ArgumentNullException("sourcesPath");
			}
			ModuleDescriptor = moduleDescriptor;
			SourceFilePathes = sourceFilePathes;
		}

		#endregion

		#region Properties: Public

		public ModuleDescriptor ModuleDescriptor { get; private set; }

		public IEnumerable<string> SourceFilePathes { get; private set; }

		public Exception Exception { get; private set; }

		#endregion

	}

	#endregion

	#region Class ComposeFinishEventArgs: class - arguments of completion event of source file preparation process.

	/// <summary>
	/// Arguments of completion event of source file preparation process.
	/// </summary>
	public class ComposeFinishEventArgs : BaseFinishEventArgs
	{

		#region Constructors: Public

		/// <param name="tasks">Collection of modules tasks.</param>
		public ComposeFinishEventArgs(IEnumerable<ModuleDescriptor> tasks)
			: base(true) {
			// Copied into a read-only list when the event is created.
			Modules = new List<ModuleDescriptor>(tasks).AsReadOnly();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Collection of modules tasks.
		/// </summary>
		public IList<ModuleDescriptor> Modules { get; private set; }

		#endregion
	}

	#endregion

	#region Class BuildScheduleFinishEventArgs: class - arguments of package assembly build process completion event.

	/// <summary>
	/// Arguments of package assemlby group buil event completion event.
	/// </summary>
	public class BuildScheduleFinishEventArgs : BaseFinishEventArgs
	{

		#region Constructors: Public

		/// <param name="buildSchedule">Build plan.</param>
		public BuildScheduleFinishEventArgs(BuildSchedule<ModuleDescriptor> buildSchedule)
			: base(true) {
			BuildSchedule = buildSchedule;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Build plan.
		/// </summary>
		public BuildSchedule<ModuleDescriptor> BuildSchedule { get; private set; }

		#endregion
	}

	#endregion

	#region Class WorkspaceBuildFinishEventArgs: class - workspace project completion event arguments.

	/// <summary>
	/// Workspace build completion event arguments.
	/// </summary>
	public class WorkspaceBuildFinishEventArgs : BaseFinishEventArgs
	{

		#region Constructors: Public

		/// <param name="success">Project is fully assembled completely.</param>
		public WorkspaceBuildFinishEventArgs(bool success)
			: base(success) {
		}

		#endregion

	}

	#endregion

	#region Class ModuleCompilationResultEventArgs: class - assembly compilation result arguments.

	/// <summary>
	/// Arguments of the assembly compilation result.
	/// </summary>
	public class ModuleCompilationResultEventArgs : BaseFinishEventArgs
	{

		#region Constructors: Public

		public ModuleCompilationResultEventArgs(bool success)
			: base(success) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Set after construction; stays null unless the raiser fills it in.
		/// </summary>
		public ModuleDescriptor Module { get; set; }

		public CompilerResults Results { get; set; }

		#endregion

	}

	#endregion
}
