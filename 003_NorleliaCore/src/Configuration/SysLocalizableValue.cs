namespace Norlelia.Core.Configuration {

	using System;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysLocalizableValue

	/// <summary>
	/// A localizable value (string or image) of a schema for one culture in one package (row of
	/// SysLocalizableValue).
	/// </summary>
	public class SysLocalizableValue : SysBaseEntity
	{
		#region Constructors: Public
		public SysLocalizableValue(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysLocalizableValue";
		}

		public SysLocalizableValue(SysLocalizableValue source) : base(source) {
		}
		#endregion

		#region Properties: Public

		public Guid SysSchemaId {
			get {
				return this.GetTypedColumnValue<Guid>("SysSchemaId");
			}
			set {
				SetColumnValue("SysSchemaId", value);
			}
		}

		public Guid SysPackageId {
			get {
				return this.GetTypedColumnValue<Guid>("SysPackageId");
			}
			set {
				SetColumnValue("SysPackageId", value);
			}
		}

		public Guid SysCultureId {
			get {
				return this.GetTypedColumnValue<Guid>("SysCultureId");
			}
			set {
				SetColumnValue("SysCultureId", value);
			}
		}

		/// <summary>
		/// Name of the resource item.
		/// </summary>
		public string Key {
			get {
				return this.GetTypedColumnValue<string>("Key");
			}
			set {
				SetColumnValue("Key", value);
			}
		}

		/// <summary>
		/// Value of a string resource.
		/// </summary>
		public string Value {
			get {
				return this.GetTypedColumnValue<string>("Value");
			}
			set {
				SetColumnValue("Value", value);
			}
		}

		/// <summary>
		/// Content of an image resource.
		/// </summary>
		public Stream ImageData {
			get {
				return GetStreamValue("ImageData");
			}
			set {
				SetStreamValue("ImageData", value);
			}
		}

		public LocalizableResourceType ResourceType {
			get {
				return (LocalizableResourceType)this.GetTypedColumnValue<int>("ResourceType");
			}
			set {
				SetColumnValue("ResourceType", (int)value);
			}
		}

		/// <summary>
		/// Whether the value was changed since the package was last stored.
		/// </summary>
		public bool IsChanged {
			get {
				return this.GetTypedColumnValue<bool>("IsChanged");
			}
			set {
				SetColumnValue("IsChanged", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysLocalizableValue(this);
		}

		#endregion

	}

	#endregion

}
