// ReSharper disable CheckNamespace
namespace Norlelia.Common
// ReSharper restore CheckNamespace
{
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Коллекция групп ресурсов (<see cref="ResourceGroup"/>).
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", 
		Justification = "Соответствует спецификации")]
	public class ResourceGroupCollection: Collection<ResourceGroup>
	{
		/// <summary>
		/// The owner must set both of these before any change to the collection, since every
		/// mutating override throws InvalidObjectStateException while either is null.
		/// </summary>
		internal ResourcePackage Package { get; set; }
		internal ResourceGroup ParentGroup { get; set; }

		#region Methods: Protected

		/// <summary>
		/// Вставляет группу ресурсов в коллекцию по указанному индексу.
		/// </summary>
		/// <param name="index">индекс</param>
		/// <param name="item">группа ресурсов</param>
		protected override void InsertItem(int index, ResourceGroup item) {
			if (Package == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.IsNotInPackage"));
			}
			if (ParentGroup == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.ParentGroupIsNull"));
			}
			// Attaching the group sets its ParentGroup, which resets the group's cached ActualName
			// so it is rebuilt under the new parent.
			item.Package = Package;
			item.ParentGroup = ParentGroup;
			base.InsertItem(index, item);
		}

		/// <summary>
		/// Заменяет элемент по указанному индексу.
		/// </summary>
		/// <param name="index">индекс</param>
		/// <param name="item">группа ресурсов</param>
		protected override void SetItem(int index, ResourceGroup item) {
			if (Package == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.IsNotInPackage"));
			}
			if (ParentGroup == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.ParentGroupIsNull"));
			}
			// The replaced group is detached so it no longer refers to this package or parent. The
			// new group then gets the same attachment that InsertItem gives.
			var oldGroup = this[index];
			oldGroup.Package = null;
			oldGroup.ParentGroup = null;
			item.Package = Package;
			item.ParentGroup = ParentGroup;
			base.SetItem(index, item);
		}
		/// <summary>
		/// Удаляет элемент, находящийся по указанному индексу.
		/// </summary>
		/// <param name="index">индекс</param>
		protected override void RemoveItem(int index) {
			if (Package == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.IsNotInPackage"));
			}
			if (ParentGroup == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.ParentGroupIsNull"));
			}
			var removedGroup = this[index];
			// Only the names of the group's own Items are taken out of Package.ResourceItemNames.
			// This happens before the group is detached, because each item's ActualName is built
			// from the group's ActualName, and clearing the group's ParentGroup resets that name.
			if (removedGroup.HasItems) {
				foreach (var removedItem in removedGroup.Items) {
					Package.ResourceItemNames.Remove(removedItem.ActualName);
				}
			}
			removedGroup.Package = null;
			removedGroup.ParentGroup = null;
			base.RemoveItem(index);
		}

		/// <summary>
		/// Очищает коллекцию.
		/// </summary>
		protected override void ClearItems() {
			if (Package == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.IsNotInPackage"));
			}
			if (ParentGroup == null) {
				throw new InvalidObjectStateException((string)new LocalizableString("Norlelia.Common",
					"ResourceGroupCollection.Exception.ParentGroupIsNull"));
			}
			// Each group gets the same name removal and detachment as in RemoveItem, and the list
			// is emptied only after that.
			foreach (var removedGroup in this) {
				if (removedGroup.HasItems) {
					foreach (var removedItem in removedGroup.Items) {
						Package.ResourceItemNames.Remove(removedItem.ActualName);
					}
				}
				removedGroup.Package = null;
				removedGroup.ParentGroup = null;
			}
			base.ClearItems();
		}
		#endregion
		/// <summary>
		/// Создает группу ресурсов с заданным именем и добавляет ее в коллекцию.
		/// </summary>
		/// <param name="name">Имя группы ресурсов.</param>
		/// <returns>Созданная группа ресурсов.</returns>
		public ResourceGroup Add(string name) {
			// The Add call goes through InsertItem, so it throws if Package or ParentGroup is
			// unset, and it attaches the new group before returning it.
			var newResource = new ResourceGroup {
				Name = name
			};
			Add(newResource);
			return newResource;
		}

	}
}
