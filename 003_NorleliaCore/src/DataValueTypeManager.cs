namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Norlelia.Common;

	#region Class: DataValueTypeManager

	/// <summary>
	/// Manager of the data value types. Its items are the data value types that the core declares: every
	/// non-abstract <see cref="DataValueType"/> class with a constructor that takes the manager.
	/// </summary>
	public class DataValueTypeManager : Manager<DataValueTypeManagerItem, DataValueType>
	{
		#region Methods: Private

		/// <summary>
		/// Returns the types of the assembly that load; types that need an assembly missing on this host are
		/// left out.
		/// </summary>
		private static Type[] GetLoadableTypes(Assembly assembly) {
			try {
				return assembly.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				return e.Types.Where(type => type != null).ToArray();
			}
		}

		private DataValueType CreateDataValueType(Type type) {
			return (DataValueType)Activator.CreateInstance(type, this);
		}

		private static string GetDesignerGroupName(DataValueType dataValueType) {
			if (dataValueType.IsLookup) {
				return "Dictionaries";
			}
			if (dataValueType.IsNumeric) {
				return "Numbers";
			}
			if (dataValueType is TextDataValueType) {
				return "Strings";
			}
			return dataValueType.ValueType == typeof(DateTime) ? "Dates" : "Others";
		}

		#endregion

		#region Methods: Protected

		protected override IManagerItemCollection<IManagerItem> CreateItemCollection() {
			var items = new ManagerItemCollection<DataValueTypeManagerItem>();
			var types = GetLoadableTypes(typeof(DataValueType).Assembly)
				.Where(type => type.IsClass && !type.IsAbstract && typeof(DataValueType).IsAssignableFrom(type)
					&& type.GetConstructor(new[] { typeof(DataValueTypeManager) }) != null)
				.OrderBy(type => type.FullName, StringComparer.Ordinal);
			foreach (Type type in types) {
				DataValueType dataValueType = CreateDataValueType(type);
				bool isRegistered = items.FindByUId(dataValueType.UId) != null
					|| (!string.IsNullOrEmpty(dataValueType.Name) && items.FindByName(dataValueType.Name) != null);
				if (isRegistered || string.IsNullOrEmpty(dataValueType.Name)) {
					continue;
				}
				var item = new DataValueTypeManagerItem {
					UId = dataValueType.UId,
					RealUId = dataValueType.UId,
					Name = dataValueType.Name,
					Caption = dataValueType.Caption,
					Instance = dataValueType,
					OwnerManager = this
				};
				dataValueType.ManagerItem = item;
				items.Add(item);
			}
			return items;
		}

		protected override DataValueType InitializeInstance(DataValueTypeManagerItem item) {
			return item.Instance;
		}

		protected override DataValueType InitializeSafeInstance(DataValueTypeManagerItem item) {
			return item.Instance;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the data value type that is an instance of exactly the given class.
		/// </summary>
		/// <exception cref="ItemNotFoundException">No data value type of this class.</exception>
		public DataValueType GetDataValueTypeByType(Type type) {
			DataValueTypeManagerItem item = GetItems(managerItem => managerItem.Instance.GetType() == type)
				.FirstOrDefault();
			if (item == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"ManagerItemCollection.Exception.ItemNotFoundBy.Name"), type.Name);
			}
			return item.Instance;
		}

		/// <summary>
		/// Finds the data value type whose values are of the given .NET type: of several such types the
		/// base database type (e.g. Text for <see cref="string"/>), else the first by name; null when
		/// there is none.
		/// </summary>
		public DataValueType FindDataValueTypeByType(Type valueType) {
			List<DataValueType> dataValueTypes = GetItems()
				.Select(item => item.Instance)
				.Where(dataValueType => dataValueType.ValueType == valueType)
				.OrderBy(dataValueType => dataValueType.Name, StringComparer.Ordinal)
				.ToList();
			return dataValueTypes.FirstOrDefault(dataValueType => (dataValueType as DBDataValueType)?.IsBaseDBType == true)
				?? dataValueTypes.FirstOrDefault();
		}

		/// <summary>
		/// Returns the data value type whose values are of the given .NET type (see
		/// <see cref="FindDataValueTypeByType"/>).
		/// </summary>
		/// <exception cref="ItemNotFoundException">No data value type has values of this type.</exception>
		public DataValueType GetDataValueTypeByValueType(Type valueType) {
			DataValueType dataValueType = FindDataValueTypeByType(valueType);
			if (dataValueType == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"ManagerItemCollection.Exception.ItemNotFoundBy.Name"), valueType.Name);
			}
			return dataValueType;
		}

		/// <summary>
		/// Returns a new instance of the data value type of the given name, so that its properties can be
		/// changed without changing the shared one.
		/// </summary>
		public DataValueType GetDataValueTypeClone(string name) {
			DataValueType dataValueType = GetInstanceByName(name);
			DataValueType clone = CreateDataValueType(dataValueType.GetType());
			clone.ManagerItem = dataValueType.ManagerItem;
			return clone;
		}

		/// <summary>
		/// Returns the data value types of the group the schema designers show them in: "Strings" (text types),
		/// "Numbers", "Dates" (date and time types), "Dictionaries" (lookups) or "Others" (the rest).
		/// </summary>
		public IEnumerable<DataValueType> GetDataValueTypesByGroupName(string groupName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(groupName, "groupName");
			return GetItems()
				.Select(item => item.Instance)
				.Where(dataValueType => GetDesignerGroupName(dataValueType) == groupName)
				.ToList();
		}

		/// <summary>
		/// Returns the name of the group that the data value type belongs to.
		/// </summary>
		public string GetGroupNameByType(DataValueType dataValueType) {
			ValidateUtilities.CheckArgumentNull(dataValueType, "dataValueType");
			if (dataValueType.IsLookup) {
				return "Lookup";
			}
			if (dataValueType.IsNumeric) {
				return "Numeric";
			}
			if (dataValueType.IsBinary) {
				return "Binary";
			}
			if (dataValueType is TextDataValueType) {
				return "Text";
			}
			var dbDataValueType = dataValueType as DBDataValueType;
			return dbDataValueType != null && dbDataValueType.IsBaseDBType ? dbDataValueType.Name : "Other";
		}

		#endregion
	}

	#endregion
}
