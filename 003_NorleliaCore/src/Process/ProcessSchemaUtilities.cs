/*
 * Regenerates source code for compiled process schemas that embed a given schema as a subprocess.
 * ActualizeCompiledOwnersSourceCode first checks whether the schema needs this, then, under a
 * process-wide lock, collects owners: other schemas not handled yet in the current run, unable to
 * use the flow engine, in a package at the same or a later topology position, and holding a
 * subprocess element that points at the schema. Each owner is invalidated and its sources
 * regenerated. Static state shared by all instances records the schemas handled in the run and the
 * thread holding the lock, so nested calls from that thread do not wait.
 */
namespace Norlelia.Core.Process
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Norlelia.Common;
    using Norlelia.Core.Packages;

    internal class ProcessSchemaUtilities
    {
        /// <summary>
        /// Defaults to the workspace topology lookup; the internal constructor replaces it with the
        /// function it is given.
        /// </summary>
        private readonly Func<UserConnection, Guid, Dictionary<Guid, int>> _getTopologyPackagePositionsStrategy =
            WorkspaceUtilities.GetTopologyPackagePositions;

        internal ProcessSchemaUtilities(
            Func<UserConnection, Guid, Dictionary<Guid, int>> getTopologyPackagePositionsStrategy) {
            _getTopologyPackagePositionsStrategy = getTopologyPackagePositionsStrategy;
        }

        public ProcessSchemaUtilities() { }

        private static readonly HashSet<Guid> _schemaWithActualSourceCodeIds = new HashSet<Guid>();
        private static readonly AutoResetEvent _sourceCodeActualizationLocker = new AutoResetEvent(true);
        /// <summary>
        /// Int32.MinValue means no thread currently holds the event.
        /// </summary>
        private static volatile int _actualizationRunningThreadId = Int32.MinValue;

        private static bool GetCanBeNotActualizedCompiledOwner(ProcessSchema subProcess,
            ISchemaManagerItem<ProcessSchema> possibleOwner, ProcessSchemaManager manager) {
            // A schema qualifies when it is not the subprocess itself, was not handled in this
            // run, and cannot run on the flow engine.
            var cannotBeNotActualized = possibleOwner.UId != subProcess.UId
                                        && !_schemaWithActualSourceCodeIds.Contains(possibleOwner.Id)
                                        && !manager.GetCanUseFlowEngine(possibleOwner);
            return cannotBeNotActualized;
        }


        private static int GetPackagePosition(Guid packageUId, Dictionary<Guid, int> packagePositions) {
            int position;
            // Packages missing from the map count as position 0.
            return packagePositions.TryGetValue(packageUId, out position) ? position : 0;
        }

        private void TryActualizeOwnerSources(ProcessSchema schema, ISchemaManagerItem<ProcessSchema> managerItem,
            UserConnection connection) {
            ProcessSchemaManager schemaManager = connection.ProcessSchemaManager;
            var actualizableOwners = new List<ISchemaManagerItem>();
            Dictionary<Guid, int> packagePositions = _getTopologyPackagePositionsStrategy(
                connection, connection.Workspace.Id);
            int schemaPackagePosition = GetPackagePosition(managerItem.PackageUId, packagePositions);

            foreach (ISchemaManagerItem<ProcessSchema> managerItemSchema in schemaManager.GetItems().Where(
                managerItemSchema => GetCanBeNotActualizedCompiledOwner(schema, managerItemSchema, schemaManager)
                    && GetPackagePosition(managerItemSchema.PackageUId, packagePositions) >= schemaPackagePosition)) {
                // Owners not loaded yet are read from metadata so that their flow elements can be
                // inspected.
                if (managerItemSchema.SafeInstance == null) {
                    managerItemSchema.Instance =
                        schemaManager.GetInstanceFromMetaData(managerItemSchema.UId);
                }
                if (managerItemSchema.Instance.FlowElements.OfType<ProcessSchemaSubProcess>().Any(
                        subProcess => subProcess.SchemaUId == schema.UId)) {
                    actualizableOwners.Add(managerItemSchema);
                }
            }
            // The manager item is pointed at the passed schema before any owner is regenerated;
            // with no owners it is left unchanged.
            if (actualizableOwners.Count > 0) {
                managerItem.Instance = schema;
            }
            foreach (ISchemaManagerItem schemaManagerItem in actualizableOwners) {
                schemaManagerItem.Invalidate();
                schemaManager.TryGenerateSchemaSources(schemaManagerItem.Id, schemaManagerItem, connection);
            }
        }

        private bool GetNeedActualizeCompiledOwnersSourceCode(ProcessSchema schema, UserConnection connection,
            out ISchemaManagerItem<ProcessSchema> currentItem) {
            ProcessSchemaManager schemaManager = connection.ProcessSchemaManager;
            currentItem = schemaManager.GetItemByUId(schema.UId);
            var cannotBeNotActualized = !ProcessSchemaManager.GetCanUseFlowEngine(connection, schema);
            ProcessSchema instance = currentItem.SafeInstance;
            // Needed when the schema cannot use the flow engine, its manager item has no loaded
            // instance, or that instance forces compilation.
            var needActualize = cannotBeNotActualized || instance == null || instance.UseForceCompile;
            return needActualize;
        }

        public virtual void ActualizeCompiledOwnersSourceCode(ProcessSchema schema, UserConnection connection) {
            ISchemaManagerItem<ProcessSchema> managerItem;
            if (!GetNeedActualizeCompiledOwnersSourceCode(schema, connection, out managerItem)) {
                return;
            }
            // A nested call on the thread that already holds the event skips the wait, since an
            // AutoResetEvent is not re-entrant and a second WaitOne would block that thread.
            if (Thread.CurrentThread.ManagedThreadId != _actualizationRunningThreadId) {
                _sourceCodeActualizationLocker.WaitOne();
                _actualizationRunningThreadId = Thread.CurrentThread.ManagedThreadId;
            }
            try {
                // Added first so that nested calls do not pick this schema again as an owner.
                _schemaWithActualSourceCodeIds.Add(schema.Id);
                TryActualizeOwnerSources(schema, managerItem, connection);
            } finally {
                // Only the call whose schema is the first element the set yields clears the set,
                // resets the thread id and releases the event; other calls return with the lock
                // still held.
                if (schema.Id == _schemaWithActualSourceCodeIds.FirstOrDefault()) {
                    _schemaWithActualSourceCodeIds.Clear();
                    _actualizationRunningThreadId = Int32.MinValue;
                    _sourceCodeActualizationLocker.Set();
                }
            }
        }
    }

}
