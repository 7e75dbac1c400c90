namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using Norlelia.Common;
	using Norlelia.Core;

	#endregion

	#region Class: DataSourceStructureDesignItem

	/// <summary>
	/// Base of the design items of a data source structure (structures and their columns): a
	/// state-managed item of the data source that the page designer edits.
	/// </summary>
	public abstract class DataSourceStructureDesignItem : StateManagedItem, IDesignItem
	{
		#region Fields: Private

		private string _name;
		private LocalizableString _caption;
		private bool _isDesignMode;

		#endregion

		#region Constructors: Protected

		protected DataSourceStructureDesignItem() {
		}

		protected DataSourceStructureDesignItem(DataSourceStructureDesignItem source) {
			ID = source.ID;
			UId = source.UId;
			_name = source._name;
			if (source._caption != null) {
				_caption = new LocalizableString(source._caption);
			}
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			CreatedInPackageId = source.CreatedInPackageId;
			_isDesignMode = source._isDesignMode;
		}

		#endregion

		#region Properties: Public

		public string ID { get; set; }

		public Guid UId { get; set; }

		public virtual string Name {
			get {
				return _name ?? string.Empty;
			}
			set {
				_name = value;
			}
		}

		public virtual LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the item was created in a schema other than the one
		/// that holds it now.
		/// </summary>
		public bool IsInherited {
			get {
				return ParentSchema != null && !CreatedInSchemaUId.Equals(ParentSchema.UId);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the schema that holds the item changed it without
		/// having created it.
		/// </summary>
		public bool IsOverride {
			get {
				return ParentSchema != null && ModifiedInSchemaUId.Equals(ParentSchema.UId) &&
					!ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
			}
		}

		public Guid CreatedInSchemaUId { get; set; }

		public Guid ModifiedInSchemaUId { get; set; }

		public Guid CreatedInPackageId { get; set; }

		public IMetaSchema ParentSchema { get; set; }

		/// <summary>
		/// Gets or sets the design mode: the owner page control's when there is one.
		/// </summary>
		public bool IsDesignMode {
			get {
				var pageControl = Owner as PageControl;
				return pageControl == null ? _isDesignMode : pageControl.IsDesignMode;
			}
			set {
				_isDesignMode = value;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a copy of the item; derived items copy through their copy constructors.
		/// </summary>
		public virtual object Clone() {
			return MemberwiseClone();
		}

		#endregion
	}

	#endregion
}
