/*
 * Declares the design-mode contracts for schemas. ISchemaChanger saves a schema item, its metadata
 * stream and its extra properties. Because it extends ISchemaTransaction, it also starts, commits
 * and rolls back transactions, and because it extends IDisposable it is disposable.
 * ISchemaContentReader fills a dependency collection and returns a bool, and it reads a schema's
 * JS, LESS and C# content as streams. IDesignModeFactory hands out the content reader, the content
 * saver, the system content changer and the workspace assembly loader.
 */
using System;
using Norlelia.Common;
using Norlelia.Core.Factories;
using System.IO;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.DesignMode
{
	public interface ISchemaChanger : ISchemaTransaction, IDisposable
	{
		void SaveItem(SysSchema schema);
		void SaveMetaData(Stream metaData, SysSchema sysSchema);
		void SaveExtraProperties(ISchemaManagerItem item);
	}
	public interface ISchemaContentReader
	{
		bool ReadDependencies(MetaItem item, ClientUnitSchemaDependencyCollection dependencies);
		Stream ReadJs(ItemDescriptor schema);
		Stream ReadLess(ItemDescriptor schema);
		Stream ReadCs(ItemDescriptor schema);
	}
	public interface ISchemaTransaction
	{
		void StartTransaction();
		void CommitTransaction();
		void RollbackTransaction();
	}
	internal interface IDesignModeFactory
	{
		ISchemaContentReader GetSchemaContentReader();
		ISchemaContentSaver GetSchemaContentSaver();
		ISchemaChanger GetSchemaSystemContentChanger();
		IWorkspaceAssemblyLoader GetWorkspaceAssemblyLoader();
	}
}
