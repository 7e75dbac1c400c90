namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Factories;

	/// <summary>
	/// The script engine of the business process designer.
	/// </summary>
	public static class ScriptEngine
	{
		#region Properties: Internal 

		/// <exclude/>
		internal static Func<IScriptSession> ReplaceCreateSessionDelegate { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a script engine session.
		/// </summary>
		/// <returns>The script engine session.</returns>
		public static IScriptSession CreateSession() {
			// A replacement delegate, when set, takes precedence over the class factory entirely.
			if (ReplaceCreateSessionDelegate != null) {
				var session = ReplaceCreateSessionDelegate();
				return session;
			}
			IScriptSession result = ClassFactory.Get<IScriptSession>();
			if (result != null) {
				return result;
			}
			// Reached only when the factory returns null; callers never receive a null session.
			throw new ItemNotFoundException(string.Format(
				new LocalizableString(typeof(ScriptEngine).Assembly.GetName().Name, "ScriptEngine.Exception.CannotCreateScriptEngine")));
		}

		#endregion

	}
}
