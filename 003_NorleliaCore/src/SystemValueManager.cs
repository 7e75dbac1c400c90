/*
 * Builds a fixed set of seven named system values when the base manager asks for its item
 * collection, and evaluates one by name on request. Each value pairs a constant key and a data
 * value type, looked up by type name through the provider's data value type manager, with a
 * delegate that runs again on every GetValue call, so dates, times and new keys are never cached.
 * Items already hold their finished instances, so instance initialization just hands them back.
 */
namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;

	#region Class: SystemValueManager

	/// <summary>
	/// Manager of the <see cref="SystemValue"/> values.
	/// </summary>
	public class SystemValueManager : Manager<ManagerItem<SystemValue>, SystemValue>
	{
		#region Fields: Private

		/// <summary>
		/// Filled only by CreateItemCollection, which must create it before its first AddValue
		/// call, since AddValue writes into it.
		/// </summary>
		private ManagerItemCollection<ManagerItem<SystemValue>> _collection;

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns a new Guid whose last six bytes grow with the time, so that new keys sort in creation order.
		/// </summary>
		private static Guid NewSequentialGuid() {
			byte[] bytes = Guid.NewGuid().ToByteArray();
			byte[] ticks = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(ticks);
			}
			// After the reversal the tick bytes are most significant first, so skipping the first
			// two keeps the six lowest and writes them over the last six bytes of the random Guid.
			Array.Copy(ticks, 2, bytes, 10, 6);
			return new Guid(bytes);
		}

		private DataValueTypeManager DataValueTypeManager {
			get {
				return (DataValueTypeManager)Provider.GetManager("DataValueTypeManager");
			}
		}

		private void AddValue(string uid, string name, string dataValueTypeName, Func<UserConnection, object> getValue) {
			DataValueType valueType = DataValueTypeManager.FindInstanceByName(dataValueTypeName);
			var value = new SystemValue(new Guid(uid), name, valueType, getValue);
			var item = new ManagerItem<SystemValue> {
				UId = value.UId,
				RealUId = value.UId,
				Name = name,
				Caption = value.Caption,
				Instance = value,
				OwnerManager = this
			};
			// This back-reference lets SystemValue.Manager reach this manager through the item.
			value.ManagerItem = item;
			_collection.Add(item);
		}

		#endregion

		#region Methods: Protected

		protected override IManagerItemCollection<IManagerItem> CreateItemCollection() {
			_collection = new ManagerItemCollection<ManagerItem<SystemValue>>();
			AddValue("{5A1B3D4E-0F2C-4C1A-9E7B-1D2C3B4A5F60}", "AutoGuid", "Guid", userConnection => Guid.NewGuid());
			AddValue("{6B2C4E5F-1A3D-4D2B-8F8C-2E3D4C5B6A71}", "SequentialGuid", "Guid",
				userConnection => NewSequentialGuid());
			AddValue("{7C3D5F60-2B4E-4E3C-9A9D-3F4E5D6C7B82}", "CurrentDateTime", "DateTime",
				userConnection => DateTime.UtcNow);
			AddValue("{8D4E6071-3C5F-4F4D-8BAE-405F6E7D8C93}", "CurrentDate", "Date",
				userConnection => DateTime.UtcNow.Date);
			AddValue("{9E5F7182-4D60-405E-9CBF-51607F8E9DA4}", "CurrentTime", "Time",
				userConnection => DateTime.UtcNow);
			// The user values read the connection's current user, so they need a non-null
			// connection; the date and key values ignore it.
			AddValue("{AF608293-5E71-416F-8DC0-627180A9AEB5}", "CurrentUser", "Lookup",
				userConnection => userConnection.CurrentUser.Id);
			AddValue("{B07193A4-6F82-4270-9ED1-738291BABFC6}", "CurrentUserContact", "Lookup",
				userConnection => userConnection.CurrentUser.ContactId);
			return _collection;
		}

		protected override SystemValue InitializeInstance(ManagerItem<SystemValue> item) {
			return item.Instance;
		}

		protected override SystemValue InitializeSafeInstance(ManagerItem<SystemValue> item) {
			return item.Instance;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the system value of the given name for the user connection.
		/// </summary>
		public object GetValue(UserConnection userConnection, string name) {
			return GetInstanceByName(name).GetValue(userConnection);
		}

		#endregion
	}

	#endregion
}
