/*
 * Exception raised for SQL script dependency loops. Its message joins the script names with an
 * arrow and repeats the first name at the end to close the cycle, then puts that text into a
 * localized template.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.IO;

	#endregion

	/// <summary>
	/// Exception thrown when SQL script dependencies form a loop.
	/// </summary>
	public class SqlScriptLoopsException : InvalidOperationException
	{
		/// <summary>
		/// Describes SQL script execution inheritance.
		/// </summary>
		private const string InheritanceString = @"--->";

		#region Properties: Public

		public IEnumerable<SqlScriptDescriptor> SqlScriptsLoop { get; private set; }

		public override string Message {
			get {
				// With names joined by the arrow, scripts A, B and C give "A--->B--->C--->A". The
				// sequence is read again each time Message is accessed.
				string loopError = SqlScriptsLoop.Select(sqlScript => sqlScript.Name)
					.ConcatIfNotEmpty(InheritanceString) + InheritanceString + SqlScriptsLoop.First().Name;
				LocalizableString errorMessage = new LocalizableString("Norlelia.Core",
					"SqlScriptUtilities.Message.SqlScriptListHasLoops");
				return string.Format(errorMessage, loopError);
			}
		}

		#endregion

		#region Constructors: Public

		public SqlScriptLoopsException(IEnumerable<SqlScriptDescriptor> sqlScriptsLoop) {
			// The sequence is stored as given and used later by Message.
			SqlScriptsLoop = sqlScriptsLoop;
		}

		#endregion

	}
}
