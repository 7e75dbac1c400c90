namespace Norlelia.Core
{
	#region Enum: SessionEndMethod

	/// <summary>
	/// How a user session ended; stored in SysUserSession.SessionEndMethod.
	/// </summary>
	public enum SessionEndMethod
	{
		/// <summary>
		/// The user logged out.
		/// </summary>
		Logout = 0,

		/// <summary>
		/// The session timed out or was terminated.
		/// </summary>
		TimeOut = 1
	}

	#endregion
}
