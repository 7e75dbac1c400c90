namespace Norlelia.Core.Process
{


	#region Enum: ExecutionMode
	/// <summary>
	/// Binds exuction mode to the process.
	/// </summary>
	public enum ExecutionMode
	{
		/// <summary>
		/// Compiled, interpreted, or a mix of both.
		/// </summary>
		Compile,
		

		 Interpretable,

		 CompileInterpretable,

		// The name ProcessValidationResult uses for Compile.
		Compilable = Compile,

		// The name ProcessSchemaDesignModeManager uses for Compile.
		Script = Compile,

	}

	#endregion

}
