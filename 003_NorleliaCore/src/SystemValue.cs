namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;

	#region Class: SystemValue

	/// <summary>
	/// Value the system computes when it is asked for, such as the current date and time or the current user.
	/// </summary>
	public class SystemValue : IManagerItemInstance
	{
		#region Fields: Private

		private readonly Func<UserConnection, object> _getValue;

		#endregion

		#region Constructors: Public

		public SystemValue(Guid uid, string name, DataValueType valueType, Func<UserConnection, object> getValue) {
			UId = uid;
			Name = name;
			ValueType = valueType;
			_getValue = getValue;
			Caption = new LocalizableString();
			Caption.SetResourceInfo("Norlelia.Core", "SystemValue." + name + ".Caption", true);
		}

		#endregion

		#region Properties: Public

		public Guid UId { get; }

		public string Name { get; }

		public LocalizableString Caption { get; }

		/// <summary>
		/// Data value type of the value.
		/// </summary>
		public DataValueType ValueType { get; }

		public IManagerItem ManagerItem { get; set; }

		public IManager Manager {
			get {
				return ManagerItem == null ? null : ManagerItem.Manager;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the value for the given user connection.
		/// </summary>
		public object GetValue(UserConnection userConnection) {
			return _getValue(userConnection);
		}

		#endregion
	}

	#endregion
}
