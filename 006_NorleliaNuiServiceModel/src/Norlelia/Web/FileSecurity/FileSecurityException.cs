namespace Norlelia.Web.FileSecurity
{
	using System;

	#region Class: FileSecurityException

	/// <summary>
	/// Uploaded file content was refused by the file security check.
	/// </summary>
	[Serializable]
	public class FileSecurityException : Exception
	{
		public FileSecurityException(string message) : base(message) {
		}
	}

	#endregion
}
