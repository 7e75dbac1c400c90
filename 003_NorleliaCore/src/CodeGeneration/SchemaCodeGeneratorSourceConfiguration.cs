using System.Collections.ObjectModel;
using System.IO;

namespace Norlelia.Core.CodeGeneration
{
	/// <summary>
	/// Class represent configuration of source code for <see cref="SchemaCodeGenerator{TSchema}"/>.
	/// </summary>
	/// <typeparam name="TSchema"><see cref="Schema"/> type.</typeparam>
	public class SchemaCodeGeneratorSourceConfiguration<TSchema> where TSchema : Schema
	{
		#region Field: Private

		/// <summary>
		/// Created on first read of CommonUsingCollection, so a configuration with no common usings
		/// never allocates the collection.
		/// </summary>
		private Collection<string> _commonUsingCollection;

		#endregion

		#region Properties: Public

		private string _outputExtension;
		/// <summary>
		/// Specifies <see cref="Schema"/> source code file extension.
		/// </summary>
		public string OutputExtension {
			get { return _outputExtension; }
			set { _outputExtension = value; }
		}

		private string _outputFolderName;
		/// <summary>
		/// Specifies schema folder name.
		/// </summary>
		public string OutputFolderName {
			get { return _outputFolderName; }
			set { _outputFolderName = value; }
		}
		
		/// <summary>
		/// Collection of <see cref="Schema"/> using directives which should be added to every schema.
		/// </summary>
		/// <example>
		/// Sample of using css directive.
		/// <code>
		/// schemaSourceConfiguration.CommonUsingCollection.Add("css = Norlelia.Core.DB.css");
		/// </code>
		/// </example> 
		public Collection<string> CommonUsingCollection {
			get {
				// Lazily creates the collection so callers can always Add without a null check;
				// the same instance is returned on every read.
				return _commonUsingCollection ?? (_commonUsingCollection = new Collection<string>());
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns path to <see cref="Schema"/> generation file.
		/// </summary>
		/// <param name="resource">Schema resource.</param>
		/// <param name="sourceDirectory">Schema source directory.</param>
		/// <returns>Path to Schema generation file.</returns>
		public string GetSchemaGeneratorResourceFileName(SchemaCodeGeneratorResource<TSchema> resource, string sourceDirectory) {
			string schemaFolderName = resource.Name;
			// With no OutputFolderName the file sits directly in sourceDirectory; otherwise it
			// goes under "<Name>/<OutputFolderName>". Example: directory "Src", name "Account",
			// folder "Gen", extension ".cs" gives "Src/Account/Gen/Account.cs".
			return Path.Combine(Path.Combine(sourceDirectory,
				string.IsNullOrEmpty(OutputFolderName) ? string.Empty : Path.Combine(schemaFolderName, OutputFolderName)), schemaFolderName + OutputExtension);
		}

		#endregion
	}
}
