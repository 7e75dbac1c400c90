namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Reflection;
	using global::Common.Logging;

	#endregion

	#region Class: CommonProcessUtilities

	/// <summary>
	/// Helpers shared by the process engine and the process elements.
	/// </summary>
	public static class CommonProcessUtilities
	{

		#region Properties: Public

		/// <summary>
		/// Logger of the process engine.
		/// </summary>
		public static ILog ProcessLog { get; } = LogManager.GetLogger("Process");

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the process engine of the platform's own implementation for the user's session.
		/// </summary>
		public static ProcessEngine GetInternalProcessEngine(UserConnection userConnection) {
			return userConnection.ProcessEngine;
		}

		/// <summary>
		/// Sets a field of an object, public or not, declared in its type or in a base type.
		/// </summary>
		public static void SetPrivateFieldValue(string fieldName, object source, object value) {
			for (Type type = source.GetType(); type != null; type = type.BaseType) {
				FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic |
					BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null) {
					field.SetValue(source, value);
					return;
				}
			}
		}

		#endregion

	}

	#endregion

}
