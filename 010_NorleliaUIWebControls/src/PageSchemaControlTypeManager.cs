/*
 * Loads control types from the application's configuration section and builds a
 * PageSchemaControlType for each configured item. It also shares one design-mode resolver among
 * all of those types. Items come from CreateItemCollection, which fills a collection from the
 * configuration section. Instances come from InitializeSafeInstance, which copies the item's
 * fields and links the new instance back to the item. The visible and non-visible lists are
 * computed once by instantiating each control type and checking IsVisible.
 */
namespace Norlelia.UI.WebControls {
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Common.Json;

	#endregion

	public class PageSchemaControlTypeManager : Manager<PageSchemaControlTypeManagerItem, PageSchemaControlType> {

		public PageSchemaControlTypeConfigurationSection PageSchemaControlTypes { get; set; }

		private AppConnection _appConnection;

		/// <summary>
		/// Rejects a null connection, then reads and casts the control-type configuration section
		/// that CreateItemCollection will use.
		/// </summary>
		public PageSchemaControlTypeManager(AppConnection appConnection) {
			if (appConnection == null) {
				throw new ArgumentNullException("appConnection");
			}
			_appConnection = appConnection;
			PageSchemaControlTypes = (PageSchemaControlTypeConfigurationSection)appConnection.AppSettings.PageSchemaControlTypesConfigurationSection;
		}

		private DesignModeClassResolver _designModeTypeResolver;
		public DesignModeClassResolver DesignModeTypeResolver {
			get {
				// Created once per manager; every control type that reads Descriptor or
				// CompleteDescriptor uses this one resolver.
				return _designModeTypeResolver ?? (_designModeTypeResolver = new DesignModeClassResolver(_appConnection));
			}
		}

		private Collection<PageSchemaControlTypeManagerItem> _visibleItems;
		public Collection<PageSchemaControlTypeManagerItem> VisibleItems {
			get {
				// Built on first read and never rebuilt, so items added later do not appear in it.
				if (_visibleItems == null) {
					_visibleItems = GetControlItems(true);
				}
				return (_visibleItems);
			}
		}

		private Collection<PageSchemaControlTypeManagerItem> _nonVisibleItems;
		public Collection<PageSchemaControlTypeManagerItem> NonVisibleItems {
			get {
				if (_nonVisibleItems == null) {
					_nonVisibleItems = GetControlItems(false);
				}
				return (_nonVisibleItems);
			}
		}

		private Collection<PageSchemaControlTypeManagerItem> GetControlItems(bool isVisible) {
			var controlItems = new Collection<PageSchemaControlTypeManagerItem>();
			PageSchemaControlType pageSchemaControlType;
			// Each item's IsVisible check creates that control's Instance, so building either list
			// instantiates every configured control.
			foreach (var pageSchemaControlTypeManagerItem in GetItems()) {
				pageSchemaControlType = GetInstanceByUId(pageSchemaControlTypeManagerItem.UId);
				if (pageSchemaControlType.IsVisible == isVisible) {
					controlItems.Add(pageSchemaControlTypeManagerItem);
				}
			}
			return controlItems;
		}

		private DataValueTypeManager _dataValueTypeManager;
		public DataValueTypeManager DataValueTypeManager {
			get {
				if ((_dataValueTypeManager == null)) {
					// Fetched by name from Provider on first use and kept for later calls.
					_dataValueTypeManager = Provider.GetManager("DataValueTypeManager") as DataValueTypeManager;
				}
				return _dataValueTypeManager;
			}
		}

		protected override IManagerItemCollection<IManagerItem> CreateItemCollection() {
			var itemCollection = new PageSchemaControlTypeManagerItemCollection();
			itemCollection.InitializeItems(PageSchemaControlTypes);
			return itemCollection;
		}

		protected override PageSchemaControlType InitializeInstance(PageSchemaControlTypeManagerItem item) {
			// Goes through the same path as the safe variant, so both ways of obtaining an
			// instance produce identical objects.
			return InitializeSafeInstance(item);
		}
		protected override PageSchemaControlType InitializeSafeInstance(PageSchemaControlTypeManagerItem item) {
			PageSchemaControlType instance = new PageSchemaControlType(this) {
				UId = item.UId,
				Name = item.Name,
				TypeName = item.TypeName,
				Caption = item.Caption,
				GeneratorTypeName = item.GeneratorTypeName
			};
			// Links the new instance back to its item so the item holds the same object that is
			// returned.
			item.Instance = instance;
			return instance;
		}

	}

}
