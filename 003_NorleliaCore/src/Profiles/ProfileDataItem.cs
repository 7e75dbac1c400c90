namespace Norlelia.Core.Profiles
{
	using System.Collections.Generic;

	/// <summary>
	/// Представляет один блок данных профиля.
	/// </summary>
	[System.Serializable]
	public class ProfileDataItem
	{
		
		#region Properties: Public
		
		/// <summary>
		/// Возвращает набор именованных значений блока данных профиля.
		/// </summary>
		public Dictionary<string, object> Values {
			// The dictionary is created once per item and never replaced, so callers add and
			// remove values on the returned instance directly.
			get {
				return _values;
			}
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Хранилище значений блока профиля.
		/// </summary>
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		#endregion
	}
}
