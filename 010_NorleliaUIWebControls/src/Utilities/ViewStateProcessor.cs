namespace Norlelia.UI.WebControls.Utilities
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Web.UI;

	#endregion

	#region Class: ViewStateProcessor

	/// <summary>
	/// Saves and loads the view state of the properties marked <see cref="ViewStateMemberAttribute"/>:
	/// their values keep their own state (they implement <see cref="IStateManager"/>), which is
	/// saved under the property name.
	/// </summary>
	public static class ViewStateProcessor
	{
		#region Methods: Private

		private static IEnumerable<PropertyInfo> GetMembers(Type type) {
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public |
					BindingFlags.NonPublic)) {
				if (property.GetIndexParameters().Length == 0 &&
						Attribute.IsDefined(property, typeof(ViewStateMemberAttribute), true)) {
					yield return property;
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the saved state of the marked properties of the object, as pairs of the
		/// property name and its state; null when none has state.
		/// </summary>
		public static object SaveViewState(object source) {
			var states = new List<Pair>();
			foreach (PropertyInfo property in GetMembers(source.GetType())) {
				var member = property.GetValue(source, null) as IStateManager;
				object state = member?.SaveViewState();
				if (state != null) {
					states.Add(new Pair(property.Name, state));
				}
			}
			return states.Count == 0 ? null : states.ToArray();
		}

		/// <summary>
		/// Loads the state saved by <see cref="SaveViewState"/> into the marked properties of the object.
		/// </summary>
		public static void LoadViewState(object target, object state) {
			var states = state as Pair[];
			if (states == null) {
				return;
			}
			Type type = target.GetType();
			foreach (Pair pair in states) {
				PropertyInfo property = type.GetProperty((string)pair.First, BindingFlags.Instance |
					BindingFlags.Public | BindingFlags.NonPublic);
				var member = property?.GetValue(target, null) as IStateManager;
				member?.LoadViewState(pair.Second);
			}
		}

		#endregion
	}

	#endregion
}
