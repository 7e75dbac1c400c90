/*
 * Keeps one store per member of an enumeration, indexed by the member's integer value. Reading a
 * level that was never set throws a localized error naming that level.
 */
namespace Norlelia.Core.Store
{
	using System;
	using Norlelia.Common;

	public abstract class BaseStoreProvider<TStore, TStoreLevel>
			where TStoreLevel : struct
			where TStore : class
	{
		#region Fileds

		/// <summary>
		/// The array is sized by the count of enum members, so level values must lie in 0..count-1.
		/// For example, an enum with values 0 and 1 gives two slots.
		/// </summary>
		private readonly TStore[] _items = new TStore[Enum.GetValues(typeof(TStoreLevel)).Length];

		#endregion

		public TStore this[TStoreLevel level] {
			get {
				TStore item = _items[Convert.ToInt32(level)];
				if (item == null) {
					// The boxed level is turned into an Enum only to build its localized display
					// name for the message.
					var levelAsEnum = (Enum) Convert.ChangeType(level, typeof(Enum));
					throw new InvalidObjectStateException(
						string.Format(
							new LocalizableString("Norlelia.Core", "BaseStoreProvider.Exception.LevelHasNoData"),
							levelAsEnum.ToLocalizedString()));
				}
				return item;
			}
			set {
				_items[Convert.ToInt32(level)] = value;
			}
		}

	}
}
