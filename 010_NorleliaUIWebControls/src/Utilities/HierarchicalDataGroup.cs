#region using directive
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

#endregion using directive

namespace Norlelia.UI.WebControls.Utilities
{

	#region Class: HierarchicalDataGroup

	/// <summary>
	/// Группа иерархических данных.
	/// </summary>
	public class HierarchicalDataGroup
	{

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса <see cref="HierarchicalDataGroup"/>.
		/// </summary>
		/// <param name="data">Данные.</param>
		public HierarchicalDataGroup(HierarchicalData data)
		{
			_data = data;
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Ссылка на данные.
		/// </summary>
		private HierarchicalData _data;

		/// <summary>
		/// Идентификатор группы
		/// </summary>
		private Guid _id;

		/// <summary>
		/// Дочерние группы.
		/// </summary>
		private HierarchicalDataGroupCollection _childGroups;

		/// <summary>
		/// Записи, входящие в группу.
		/// </summary>
		private Collection<HierarchicalDataItem> _items;

		#endregion

		#region Properties: Public

		public Guid Id {
			get {
				// An empty Guid means unset, so assigning Guid.Empty makes the next read create a
				// new one.
				if (_id.Equals(Guid.Empty)) {
					_id = Guid.NewGuid();
				}
				return _id;
			}
			set {
				_id = value;
			}
		}
		/// <summary>
		/// Название группы
		/// </summary>
		public string Name {
			get;
			set;
		}

		/// <summary>
		/// Путь к группе.
		/// </summary>
		public string Path {
			get;
			set;
		}

		/// <summary>
		/// Дочерние группы.
		/// </summary>
		public HierarchicalDataGroupCollection ChildGroups {
			get {
				// Both lists are built once and cached, so later changes to the data are not seen.
				if (_childGroups != null) {
					return _childGroups;
				}
				_childGroups = new HierarchicalDataGroupCollection(_data);
				// Only the first segment after this path and a backslash becomes a child, so
				// deeper descendants are not listed here. The regex is anchored, so the path must
				// stand at the start of a group name. The class [^\\$] excludes a literal
				// dollar sign too, which cuts a caption at "$".
				var regex = new Regex("^" + Regex.Escape(Path) + @"\\(?<caption>[^\\$]+)");
				foreach (object item in _data.Items) {
					string groupName = _data.GetItemGroupName(item);
					if (!string.IsNullOrEmpty(groupName)) {
						Match match = regex.Match(groupName);
						if (match.Success) {
							string groupCaption = match.Groups["caption"].Value;
							// Every matching record calls Add, so several records under one child
							// give repeated captions unless the collection merges them.
							_childGroups.Add(groupCaption, Path + "\\" + groupCaption);
						}
					}
				}
				return _childGroups;
			}
		}

		/// <summary>
		/// Записи, входящие в группу.
		/// </summary>
		public Collection<HierarchicalDataItem> Items {
			get {
				if (_items != null) {
					return _items;
				}
				_items = new Collection<HierarchicalDataItem>();
				foreach (object item in _data.Items) {
					string groupName = _data.GetItemGroupName(item);
					// Only an exact ordinal match counts, so records in child groups are left out
					// and case must agree.
					if (!string.IsNullOrEmpty(groupName) && Path.Equals(groupName, StringComparison.Ordinal)) {
						var itemData = new HierarchicalDataItem();
						_data.GetItemData(item, itemData);
						_items.Add(itemData);
					}
				}
				return _items;
			}
		}

		#endregion

	}

	#endregion

}
