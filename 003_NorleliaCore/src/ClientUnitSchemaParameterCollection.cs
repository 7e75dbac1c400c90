/*
 * Keeps the parameters of one schema under unique names and passes its parent meta schema and
 * DataValueTypeManager to each inserted item that lacks them. Copying builds new parameter objects
 * for every item. The localizable helpers walk all items to bind, gather or load their captions.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Core.Process.Configuration;

	[MetaType("{D83D6207-4460-49BC-B9F1-06745567E932}")]
	public class ClientUnitSchemaParameterCollection : UniqueNameMetaItemCollection<ClientUnitSchemaParameter>,
			ICloneable
	{
		#region Constructors: Public

		public ClientUnitSchemaParameterCollection()
		{
		}

		public ClientUnitSchemaParameterCollection(ClientUnitSchemaParameterCollection source)
		{
			ParentMetaSchema = source.ParentMetaSchema;
			// The manager is copied before the items are added, so InsertItem can hand it to any
			// item still missing one.
			DataValueTypeManager = source.DataValueTypeManager;
			foreach (ClientUnitSchemaParameter item in source) {
				Add(new ClientUnitSchemaParameter(item));
			}
		}

		#endregion

		#region Properties: Public

		public DataValueTypeManager DataValueTypeManager
		{
			get;
			set;
		}

		#endregion

		#region Methods: Protected override
		protected override void InsertItem(int index, ClientUnitSchemaParameter item)
		{
			if (item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			if (item.CreatedInSchemaUId.IsEmpty()) {
				// Reads ParentMetaSchema.UId, so the parent must be set before inserting items
				// that have no creation schema.
				item.CreatedInSchemaUId = item.ModifiedInSchemaUId = ParentMetaSchema.UId;
			}
			// Without a manager, an item cannot resolve DataValueType from its identifier.
			if (item.DataValueTypeManager == null) {
				item.DataValueTypeManager = DataValueTypeManager;
			}
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			ClientUnitSchemaParameter item = this[index];
			base.RemoveItem(index);
			item.ParentMetaSchema = null;
		}

		#endregion

		#region Methods: Internal

		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName)
		{
			foreach (ClientUnitSchemaParameter item in this) {
				item.InitializeLocalizableValues(storage, resourceManagerName,
					resourceGroupName + "." + item.UId);
			}
		}

		internal void GetLocalizableValues(ICollection<LocalizableValue> values)
		{
			foreach (ClientUnitSchemaParameter item in this) {
				// Adds each caption as it is, including null for parameters that have no caption.
				values.Add(item.Caption);
			}
		}

		/// <summary>
		/// Загружает все значения локализуемых полей для культур, определенных в
		/// GeneralResourceStorage.
		/// </summary>
		internal void LoadLocalizableValues()
		{
			// Uses every culture listed by GeneralResourceStorage.
			LoadLocalizableValues(GeneralResourceStorage.Cultures);
		}

		internal void LoadLocalizableValues(IEnumerable<CultureInfo> culturesInfo)
		{
			foreach (ClientUnitSchemaParameter item in this) {
				// Parameters without a caption are skipped.
				if (item.Caption != null) {
					item.Caption.LoadCultureValues(culturesInfo);
				}
			}
		}

		#endregion

		#region Methods: Public

		public object Clone()
		{
			return new ClientUnitSchemaParameterCollection(this);
		}

		#endregion
	}
}
