namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;

	#region Class: ManagerItem<TInstance>

	/// <summary>
	/// Manager entry that holds one object of the manager.
	/// </summary>
	/// <typeparam name="TInstance">Type of the objects of the manager.</typeparam>
	public class ManagerItem<TInstance> : IManagerItem<TInstance> where TInstance : class
	{
		#region Fields: Private

		private TInstance _instance;
		private LocalizableString _caption;

		#endregion

		#region Properties: Public

		public Guid Id { get; set; }

		public Guid UId { get; set; }

		public Guid RealUId { get; set; }

		public virtual string Name { get; set; }

		public virtual LocalizableString Caption {
			get {
				return _caption;
			}
			set {
				_caption = value;
			}
		}

		/// <summary>
		/// The object of the item.
		/// </summary>
		public virtual TInstance Instance {
			get {
				return _instance;
			}
			set {
				_instance = value;
			}
		}

		/// <summary>
		/// The object of the item, where creating it may fail without an exception.
		/// </summary>
		public virtual TInstance SafeInstance {
			get {
				return Instance;
			}
			set {
				Instance = value;
			}
		}

		/// <summary>
		/// The manager of the item.
		/// </summary>
		public virtual IManager Manager {
			get {
				return OwnerManager;
			}
		}

		/// <summary>
		/// The manager that the item was added to.
		/// </summary>
		internal IManager OwnerManager { get; set; }

		object IManagerItem.Instance {
			get {
				return Instance;
			}
			set {
				Instance = (TInstance)value;
			}
		}

		object IManagerItem.SafeInstance {
			get {
				return SafeInstance;
			}
			set {
				SafeInstance = (TInstance)value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Called after the name of the item changed; derived items bring what depends on the name in line.
		/// </summary>
		/// <param name="oldName">Name before the change.</param>
		protected virtual void HandleNameChanging(string oldName) {
		}

		#endregion
	}

	#endregion
}
