/*
 * Builds an unsaved process schema that draws the current workspace's packages as a dependency
 * diagram. GetPackagesProcess loads only package information from the database. It then creates
 * one lane set, one lane inside it, a script-task element for each package and a sequence-flow
 * link from each package to each package it depends on. The elements are placed in rows by
 * dependency depth, and rows are centered against the widest one. Serialize writes an element's UI
 * data to JSON text.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using Common;
	using Common.Json;
	using Process;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Text;

	#endregion

	public class PackageStorageDiagramUtilities
	{

		#region Constants: Private

		/// <summary>
		/// Element size that LayOutElementsByLevels uses for spacing; gaps between elements and
		/// between rows are 100.
		/// </summary>
		private const int PackageElementWidth = 70;
		private const int PackageElementHeight = 56;

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;
		/// <summary>
		/// Caches each package's depth by package name; it is recreated on every AddPackageElements
		/// call.
		/// </summary>
		private Dictionary<string, int> _packageHierarchyMaxLevels;
		private ProcessSchemaElementManager _processSchemaElementManager;

		#endregion

		#region Constructors: Public

		public PackageStorageDiagramUtilities(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Created lazily from the user manager provider, and GetItems runs once before the first
		/// element is created.
		/// </summary>
		private ProcessSchemaElementManager ProcessSchemaElementManager {
			get {
				if (_processSchemaElementManager == null) {
					_processSchemaElementManager = (ProcessSchemaElementManager)_userConnection.UserManagerProvider.GetManager("ProcessSchemaElementManager");
					_processSchemaElementManager.GetItems();
				}
				return _processSchemaElementManager;
			}
		}

		private ProcessSchemaManager ProcessSchemaManager => _userConnection.ProcessSchemaManager;

		#endregion

		#region Methods: Private

		/// <summary>
		/// Rows are ordered by level key, and each row is centered within the widest row's width.
		/// Example: with width 70, height 56 and rows of 3 and 1 elements, diagramWidth is 410. Row
		/// one has Y 40 and X values 60, 230 and 400. The single element in row two has fromX 170,
		/// giving X 230 and Y 196.
		/// </summary>
		private static void LayOutElementsByLevels(Dictionary<int, Collection<ProcessSchemaFlowNode>> levels, int elementHeight, int elementWidth) {
			if (levels.IsNullOrEmpty()) {
				return;
			}
			var maxLevelElementNumber = levels.Max(item => item.Value.Count);
			var diagramWidth = elementWidth * maxLevelElementNumber + 100 * (maxLevelElementNumber - 1);
			int levelCounter = 0;
			foreach (var levelKeyValue in levels.OrderBy(item => item.Key)) {
				var levelItems = levelKeyValue.Value;
				var elementPositionY = 40 + levelCounter++ * (100 + elementHeight);
				var elementsWidth = elementWidth * levelItems.Count + 100 * (levelItems.Count - 1);
				var fromX = (diagramWidth - elementsWidth) / 2;
				int elementCounter = 0;
				foreach (var item in levelItems) {
					var elementPositionX = 60 + fromX + (elementWidth + 100) * elementCounter++;
					item.Position = new Point(elementPositionX, elementPositionY);
				}
			}
		}

		/// <summary>
		/// A package with no dependencies is level 1; otherwise its level is one more than the
		/// deepest package it depends on, so dependents end up in rows below their dependencies.
		/// </summary>
		private int GetHierarchicalMaxLevel(Package package) {
			var packageName = package.Name;
			if (_packageHierarchyMaxLevels.ContainsKey(packageName)) {
				return _packageHierarchyMaxLevels[packageName];
			}
			var level = 1;
			foreach (var dependensPackage in package.DependsOn) {
				level = Math.Max(level, GetHierarchicalMaxLevel(dependensPackage) + 1);
			}
			_packageHierarchyMaxLevels[packageName] = level;
			return level;
		}

		private ProcessSchemaLaneSet CreateLaneSet(ProcessSchema processSchema) {
			var laneSet = ProcessSchemaElementManager.CreateInstanceByName<ProcessSchemaLaneSet>(processSchema, "LaneSet");
			laneSet.UId = Guid.NewGuid();
			laneSet.IsExpanded = true;
			laneSet.Direction = ProcessSchemaPoolDirectionType.Horizontal;
			laneSet.Size = new Size(100, 500);
			laneSet.ContainerItemIndex = 1;
			laneSet.AddToProcessSchema();
			laneSet.Caption = string.Empty;
			return laneSet;
		}

		private ProcessSchemaLane CreateLane(ProcessSchema processSchema, Guid containerUId) {
			var lane = ProcessSchemaElementManager.CreateInstanceByName<ProcessSchemaLane>(processSchema, "Lane");
			lane.UId = Guid.NewGuid();
			lane.IsExpanded = true;
			lane.Size = new Size(150, 500);
			lane.ContainerItemIndex = 1;
			lane.ContainerUId = containerUId;
			lane.AddToProcessSchema();
			lane.Caption = string.Empty;
			return lane;
		}

		private ProcessSchemaTask CreateElement(ProcessSchema processSchema, Descriptor descriptor, Guid containerUId) {
			var element = ProcessSchemaElementManager.CreateInstanceByName<ProcessSchemaTask>(processSchema, "ScriptTask");
			// The element reuses the package UId, which lets CreateLinkElement connect packages
			// directly by their UIds.
			element.UId = descriptor.UId;
			// The name is taken from the current flow element count, so each element added gets a
			// different suffix.
			element.Name = "Element" + processSchema.FlowElements.Count;
			element.ContainerUId = containerUId;
			element.AddToProcessSchema();
			element.Caption = descriptor.Name;
			element.CreatedInSchemaUId = processSchema.UId;
			return element;
		}

		private ProcessSchemaTask CreatePackageElement(ProcessSchema processSchema, Package package, Guid containerUId) {
			var element = CreateElement(processSchema, package, containerUId);
			element.ImageList = "Norlelia.WebApp";
			element.ImageName = "solutionexplorermodule-itemgroup.png";
			return element;
		}

		private ProcessSchemaSequenceFlow CreateLinkElement(ProcessSchema processSchema, Guid sourceUId, Guid targetUId) {
			var element = ProcessSchemaElementManager.CreateInstanceByName<ProcessSchemaSequenceFlow>(processSchema, "SequenceFlow");
			element.UId = Guid.NewGuid();
			element.Caption = null;
			element.SourceRefUId = sourceUId;
			element.TargetRefUId = targetUId;
			element.VisualType = ProcessSchemaSequenceFlowVisualType.AutoPolyline;
			element.AddToProcessSchema();
			return element;
		}

		private void AddPackageElements(ProcessSchema processSchema, IEnumerable<Package> packages, Guid containerUId) {
			_packageHierarchyMaxLevels = new Dictionary<string, int>();
			// Levels start empty and collect one element per package, keyed by that package's
			// depth.
			Dictionary<int, Collection<ProcessSchemaFlowNode>> levels = new Dictionary<int, Collection<ProcessSchemaFlowNode>>();
			foreach (var package in packages) {
				ProcessSchemaFlowNode packageElement = CreatePackageElement(processSchema, package, containerUId);
				int packageMaxLvel = GetHierarchicalMaxLevel(package);
				levels.ForceGetValue(packageMaxLvel).Add(packageElement);
			}
			LayOutElementsByLevels(levels, PackageElementHeight, PackageElementWidth);
		}

		private void AddPackageDependencies(ProcessSchema processSchema, Package package) {
			foreach (var destDependsOf in package.DependsOn) {
				ProcessSchemaSequenceFlow sequenceFlowElement = CreateLinkElement(
					processSchema, package.UId, destDependsOf.UId);
				sequenceFlowElement.SourceSequenceFlowPointLocalPosition = new Point(0, 1);
				sequenceFlowElement.TargetSequenceFlowPointLocalPosition = new Point(0, -1);
				// Each dependency link runs from the dependent package to the package it depends
				// on.
				sequenceFlowElement.StrokeColor = Color.FromArgb(255, 234, 206, 181); // brown #EACEB5
			}
		}

		private void AddPackagesDependencies(ProcessSchema processSchema, IEnumerable<Package> packages) {
			foreach (var package in packages) {
				AddPackageDependencies(processSchema, package);
			}
		}

		/// <summary>
		/// The lane set is created before the lane because the lane needs the set's UId. Package
		/// elements exist before links so that the links' source and target UIds refer to them.
		/// Localizable values are set up last.
		/// </summary>
		private ProcessSchema CreatePackagesProcessSchema(IEnumerable<Package> packages) {
			var processSchema = new ProcessSchema(ProcessSchemaManager);
			processSchema.InitializePrimaryInfo();
			processSchema.UId = Guid.NewGuid();
			ProcessSchemaLaneSet packageLaneSet = CreateLaneSet(processSchema);
			ProcessSchemaLane packageLane = CreateLane(processSchema, packageLaneSet.UId);
			AddPackageElements(processSchema, packages, packageLane.UId);
			AddPackagesDependencies(processSchema, packages);
			processSchema.InitializeLocalizableValues();
			processSchema.LoadLocalizableValues();
			return processSchema;
		}

		/// <summary>
		/// Writes UI data with default values included and invariant culture, then passes the
		/// resulting text to Json.Serialize as a string.
		/// </summary>
		private string Serialize(IUIDataSerializable element) {
			StringBuilder sb = new StringBuilder();
			using (var sw = new StringWriter(sb, System.Globalization.CultureInfo.InvariantCulture)) {
				var writerSettings = new JsonDataWriterSettings {
					WriteDefValues = true
				};
				using (var writer = new ProcessJsonDataWriter(writerSettings, sw)) {
					element.WriteUIData(writer);
				}
			}
			string serialized = sb.ToString();
			return (Json.Serialize(serialized));
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Uses the current workspace's database storage, loaded with package-only options.
		/// </summary>
		public ProcessSchema GetPackagesProcess() {
			var storage = new PackageDBStorage(_userConnection.AppConnection, _userConnection.Workspace.Id);
			storage.LoadOptions.SetLoadOnlyPackagesOptions();
			storage.Load();
			return CreatePackagesProcessSchema(storage.Packages);
		}

		#endregion

	}
}
