/*
 * Creates data providers from type names. Add registers an item that holds a name, a type name and
 * a reference back to this manager. When an instance is needed, the type is resolved with
 * Type.GetType and built with Activator. It is then given the manager provider's AppConnection and
 * stored on the item.
 */
namespace Norlelia.Core
{
	#region Class: DataProviderManagerItem

	/// <summary>
	/// Represents manager item for <see cref="DataProviderManager{TDataProvider}"/>  and holds <see cref="DataProvider"/>.
	/// </summary>
	public class DataProviderManagerItem<TDataProvider> : ManagerItem<TDataProvider>
		where TDataProvider : DataProvider
	{
		#region Fields: Private

		private DataProviderManager<TDataProvider> _dataProviderManager;
		#endregion
		
		#region Properties: Public

		public override IManager Manager {
			get {
				return _dataProviderManager;
			}
		}
		
		public string TypeName {
			get;
			set;
		}
		
		public DataProviderManager<TDataProvider> DataProviderManager {
			get {
				return _dataProviderManager;
			}
			set {
				_dataProviderManager = value;
			}
		}
		#endregion
	}
	#endregion

	#region Class: DataProviderManager

	/// <summary>
	/// Represents manager for <see cref="DataProvider"/>.
	/// </summary>
	public class DataProviderManager<TDataProvider> : Manager<DataProviderManagerItem<TDataProvider>, TDataProvider>
		where TDataProvider : DataProvider
	{
		#region Methods: Protected

		protected override IManagerItemCollection<IManagerItem> CreateItemCollection() {
			return new ManagerItemCollection<DataProviderManagerItem<TDataProvider>>();
		}

		protected override TDataProvider InitializeInstance(DataProviderManagerItem<TDataProvider> item) {
			// Type.GetType returns null for a name it cannot resolve, and CreateInstance then
			// throws. A type without a public parameterless constructor also throws.
			TDataProvider instance = (TDataProvider)System.Activator.CreateInstance(System.Type.GetType(item.TypeName));
			instance.Initialize(Provider.AppConnection);
			item.Instance = instance;
			return instance;
		}

		protected override TDataProvider InitializeSafeInstance(DataProviderManagerItem<TDataProvider> item) {
			TDataProvider instance = (TDataProvider)System.Activator.CreateInstance(System.Type.GetType(item.TypeName));
			if (instance != null) {
				instance.Initialize(Provider.AppConnection);
			}
			// Stores the new instance on the item before returning it.
			item.Instance = instance;
			return instance;
		}

		#endregion

		#region Methods: Public

		public void Add(string name, string typeName) {
			// Each call makes a new Guid, so adding the same name twice yields two separate items.
			// The Guid is used for both UId and RealUId.
			System.Guid uId = System.Guid.NewGuid();
			Add(new DataProviderManagerItem<TDataProvider>() {
				UId = uId,
				RealUId = uId,
				Name = name,
				TypeName = typeName,
				DataProviderManager = this
			});
		}
		#endregion
	}
	#endregion
}
