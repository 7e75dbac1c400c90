namespace Norlelia.Core.Compilation
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Packages;

	/// <summary>
	/// Компилятор конфигурации.
	/// </summary>
	internal interface ICompiler
	{
		/// <summary>
		/// Библиотеки ядра.
		/// </summary>
		IEnumerable<string> CoreLibraries
		{
			get; set;
		}

		/// <summary>
		/// Уровень предупреждений.
		/// </summary>
		int WarningLevel
		{
			// The warning level handed to the compiler for the build.
			get; set;
		}

		/// <summary>
		/// Параметры компилятора.
		/// </summary>
		string CompilerOptions
		{
			get; set;
		}

		/// <summary>
		/// Признак включения отладочной информации.
		/// </summary>
		bool IncludeDebugInformation
		{
			get; set;
		}

		/// <summary>
		/// Build-step events come first, then the per-module events, which report start and finish
		/// around each module's build.
		/// </summary>
		event EventHandler<BuildStepStartEventArgs> BuildStepStart;

		event EventHandler<BuildStepFinishEventArgs> BuildStepFinish;

		event EventHandler<ModuleBuildStartEventArgs> ModuleBuildStart;

		event EventHandler<ModuleBuildFinishEventArgs> ModuleBuildFinish;

		event EventHandler<FetchModuleSourcesStartEventArgs> FetchModuleSourcesStart;

		event EventHandler<FetchModuleSourcesFinishEventArgs> FetchModuleSourcesFinish;

		event EventHandler<ModuleCompilationResultEventArgs> ModuleCompilationFinish;

		/// <summary>
		/// Выполняет сборку по шагам.
		/// </summary>
		/// <param name="buildSteps">Шаги сборки.</param>
		/// <param name="assemblyPath">Путь к собранной сборке.</param>
		/// <param name="modules">Собранные модули.</param>
		bool Build(IEnumerable<IList<ModuleDescriptor>> buildSteps, out string assemblyPath,
			out IList<string> modules);
	}

	/// <summary>
	/// Менеджер описателей пакетов Visual Studio.
	/// </summary>
	internal interface IVisualStudioPackageDescriptorManager
	{
		/// <summary>
		/// Актуализирует описатели пакета.
		/// </summary>
		/// <param name="package">Пакет.</param>
		void ActualizePackageDescriptors(Package package);
	}

	/// <summary>
	/// Компилятор сборки рабочего пространства.
	/// </summary>
	internal interface IWorkspaceAssemblyCompiler
	{
		/// <summary>
		/// Компилирует сборку из файлов.
		/// </summary>
		/// <param name="parameters">Параметры компиляции.</param>
		/// <param name="fileNames">Имена файлов.</param>
		CompilerResults CompileAssemblyFromFile(CompilerParameters parameters, params string[] fileNames);
	}

	/// <summary>
	/// Менеджер файлов сборки рабочего пространства.
	/// </summary>
	internal interface IWorkspaceAssemblyFilesManager
	{
		/// <summary>
		/// Загружает файлы рабочего пространства.
		/// </summary>
		/// <param name="workspace">Рабочее пространство.</param>
		/// <param name="modules">Модули.</param>
		/// <param name="packageContentDownloader">Загрузчик содержимого пакетов.</param>
		void DownloadWorkspaceFiles(SysWorkspace workspace, IEnumerable<ModuleDescriptor> modules,
			IPackageContentDownloader packageContentDownloader);

		/// <summary>
		/// Возвращает пути к исходным файлам пакета.
		/// </summary>
		/// <param name="package">Пакет.</param>
		IDictionary<string, ICollection<string>> GetWorkspaceSourcePathesForPackage(Package package);

		/// <summary>
		/// Возвращает пути к сборкам пакета.
		/// </summary>
		/// <param name="package">Пакет.</param>
		IDictionary<string, string> GetWorkspaceAssembliesPathesForPackage(Package package);
	}

	/// <summary>
	/// Сборщик рабочего пространства.
	/// </summary>
	public interface IWorkspaceBuilder
	{
		/// <summary>
		/// Выполняет сборку.
		/// </summary>
		CompilerErrorCollection Build();
	}
}
