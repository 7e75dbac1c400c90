namespace Norlelia.Core.ServiceModelContract
{
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using Norlelia.Common;
	using Norlelia.Core.Packages;

	#region Class: CompilerErrorResponse

	/// <summary>
	/// Compiler error container.
	/// </summary>
	[DataContract]
	public class CompilerErrorResponse
	{
		#region Fields: Private

		/// <summary>
		/// The wrapped CompilerError holds the state; this class stores no copy, so every property
		/// reads and writes straight through to it.
		/// </summary>
		private readonly CompilerError _compilerError;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Throws on a null error, so the property accessors below never need a null check.
		/// </summary>
		public CompilerErrorResponse(CompilerError compilerError) {
			ValidateUtilities.CheckArgumentNull(compilerError, "compilerError");
			_compilerError = compilerError;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Line
		/// </summary>
		[DataMember(Name = "line")]
		public int Line {
			get {
				return _compilerError.Line;
			}
			set {
				// Setting a property here changes the wrapped CompilerError itself, and any other
				// holder of that object sees the new value.
				_compilerError.Line = value;
			}
		}

		/// <summary>
		/// Column
		/// </summary>
		[DataMember(Name = "column")]
		public int Column {
			// Each property maps one CompilerError member to a camel-case JSON name; renaming a
			// DataMember name breaks clients that read this shape.
			get {
				return _compilerError.Column;
			}
			set {
				_compilerError.Column = value;
			}
		}

		/// <summary>
		/// Error number
		/// </summary>
		[DataMember(Name = "errorNumber")]
		public string ErrorNumber {
			get {
				return _compilerError.ErrorNumber;
			}
			set {
				_compilerError.ErrorNumber = value;
			}
		}

		/// <summary>
		/// Error text
		/// </summary>
		[DataMember(Name = "errorText")]
		public string ErrorText {
			get {
				return _compilerError.ErrorText;
			}
			set {
				_compilerError.ErrorText = value;
			}
		}

		/// <summary>
		/// Warning flag
		/// </summary>
		[DataMember(Name = "warning")]
		public bool IsWarning {
			// Serialized under the name "warning", not "isWarning", so clients must use that key.
			get {
				return _compilerError.IsWarning;
			}
			set {
				_compilerError.IsWarning = value;
			}
		}

		/// <summary>
		/// File name
		/// </summary>
		[DataMember(Name = "fileName")]
		public string FileName {
			get {
				return _compilerError.FileName;
			}
			set {
				_compilerError.FileName = value;
			}
		}

		#endregion
	}

	#endregion



	#region Class: BuildResponse

	/// <summary>
	/// Contract for response container for build item service.
	/// </summary>
	[DataContract]
	public class BuildResponse : BaseResponse
	{

		#region Properties: Public

		/// <summary>
		/// Error message.
		/// </summary>
		[DataMember(Name = "message")]
		public string Message { get; set; }
		
		/// <summary>
		/// Build errors.
		/// </summary>
		[DataMember(Name = "errors")]
		public CompilerErrorResponse[] Errors { get; set; }

		/// <summary>
		/// Build result.
		/// </summary>
		[DataMember(Name = "buildResult")]
		public BuildResultType BuildResult { get; set; }
		#endregion

	}

	#endregion

}
