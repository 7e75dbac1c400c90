namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Web.UI;

	#endregion

	#region Class: StateBagExtensions

	/// <summary>
	/// Lets a control set view state values without the change being saved: values set between
	/// <see cref="Suspend"/> and <see cref="Resume"/> keep the dirty marks they had before.
	/// </summary>
	public static class StateBagExtensions
	{
		#region Fields: Private

		private static readonly ConditionalWeakTable<StateBag, Dictionary<string, bool>> _suspended =
			new ConditionalWeakTable<StateBag, Dictionary<string, bool>>();

		#endregion

		#region Methods: Public

		/// <summary>
		/// Remembers the dirty mark of each value of the bag.
		/// </summary>
		public static void Suspend(this StateBag stateBag) {
			var marks = new Dictionary<string, bool>();
			foreach (DictionaryEntry entry in stateBag) {
				marks[(string)entry.Key] = ((StateItem)entry.Value).IsDirty;
			}
			_suspended.Remove(stateBag);
			_suspended.Add(stateBag, marks);
		}

		/// <summary>
		/// Gives the values of the bag back the dirty marks remembered by <see cref="Suspend"/>;
		/// values added since then are not dirty.
		/// </summary>
		public static void Resume(this StateBag stateBag) {
			Dictionary<string, bool> marks;
			if (!_suspended.TryGetValue(stateBag, out marks)) {
				return;
			}
			_suspended.Remove(stateBag);
			var keys = new List<string>();
			foreach (DictionaryEntry entry in stateBag) {
				keys.Add((string)entry.Key);
			}
			foreach (string key in keys) {
				bool isDirty;
				stateBag.SetItemDirty(key, marks.TryGetValue(key, out isDirty) && isDirty);
			}
		}

		#endregion
	}

	#endregion
}
