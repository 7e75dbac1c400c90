namespace Norlelia.Core.Profiles
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	/// <summary>
	/// Представляет профиль пользователья.
	/// </summary>
	[Serializable]
	public class ProfileData : IProfileSerializable
	{
		
		#region Fields: Private
		
		/// <summary>
		/// Хранилище блоков данных профиля.
		/// </summary>
		private readonly Dictionary<string, ProfileDataItem> _items = new Dictionary<string, ProfileDataItem>();

		#endregion

		#region Properties: Public

		/// <summary>
		/// Идентификатор профиля на сервере.
		/// </summary>
		/// <value>Значение по умолчанию: пустое значение <see cref="Guid.Empty"/>.</value>
		public Guid UId { get; set; }

		/// <summary>
		/// Возвращает блок данных по его ключу.
		/// </summary>
		/// <param name="key">Ключ блока данных.</param>
		/// <returns>Блок данных профиля. null если он не найден.</returns>
		public ProfileDataItem this[string key] {
			get {
				// A missing key yields null rather than throwing, which lets callers probe for
				// blocks without catching exceptions.
				if (Items.ContainsKey(key)) {
					return Items[key];
				}
				return null;
			}
			set {
				// Assignment overwrites an existing block with the same key instead of throwing,
				// unlike Items.Add.
				Items[key] = value;
			}
		}

		/// <summary>
		/// Возвращает хранилище блоков данных профиля.
		/// </summary>
		public Dictionary<string, ProfileDataItem> Items {
			get {
				return _items;
			}
		}

		#endregion

		#region Methods: Public
		
		/// <summary>
		/// Выполняет запись данных профиля.
		/// </summary>
		/// <param name="writer">Писатель данных.</param>
		public void WriteProfileData(DataWriter writer) {
			foreach (string key in Items.Keys) {
				ProfileDataItem dataItem = Items[key];
				writer.WriteStartObject(key);
				Dictionary<string, object> values = dataItem.Values;
				foreach(string valueKey in values.Keys) {
					// Every value must be non-null, because GetType() is called on it; a null
					// value throws NullReferenceException.
					writer.WriteValue(valueKey, values[valueKey].GetType(), values[valueKey], string.Empty);
				}
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Выполняет чтение данных профиля.
		/// </summary>
		/// <param name="reader">Читатель данных.</param>
		public void ReadProfileData(DataReader reader) {
			// The reader must already be positioned on the first block name, because Deserialize
			// calls ReadInto before handing it over.
			string itemKey = reader.CurrentName;
			while (!string.IsNullOrEmpty(itemKey)) {
				ProfileDataItem dataItem = new ProfileDataItem();
				// Items.Add throws on a duplicate block name, so each block name may occur only
				// once in the stored data, and reading into a profile that already holds a block
				// of that name fails.
				Items.Add(itemKey, dataItem);
				string valueKey = reader.ReadInto();
				while (!string.IsNullOrEmpty(valueKey)) {
					dataItem.Values.Add(valueKey, reader.CurrentValue);
					// An empty or null name from Read marks the end of the block's values; ReadOut
					// then leaves the nested object before the next block name is read.
					valueKey = reader.Read();
				}
				reader.ReadOut();
				itemKey = reader.Read();
			}
		}
		
		#endregion
		
		#region Methods: Public
		
		/// <summary>
		/// Возвращает блок данных профиля <see cref="ProfileDataItem"/> по его ключу.
		/// </summary>
		/// <param name="name">Ключ блока данных.</param>
		/// <returns>Блок данных профиля. null если он не найден.</returns>
		public ProfileDataItem FindProfileItemByName(string name) {
			return this[name];
		}

		#endregion
	}
}
