namespace Norlelia.Web.FileSecurity
{
	using System.Collections.Generic;

	#region Interface: IFileSecurityValidator

	/// <summary>
	/// Checks uploaded file content before it is stored.
	/// </summary>
	public interface IFileSecurityValidator
	{
		/// <summary>
		/// Returns whether <paramref name="data"/> may be stored; otherwise <paramref name="errors"/> says why.
		/// </summary>
		bool Validate(byte[] data, out IEnumerable<string> errors);
	}

	#endregion
}
