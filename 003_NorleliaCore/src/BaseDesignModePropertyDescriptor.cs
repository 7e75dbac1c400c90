namespace Norlelia.Core
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	#region Class: BaseDesignModePropertyDescriptor

	/// <summary>
	/// Base descriptor of a value item of a class (property or event argument).
	/// </summary>
	public abstract class BaseDesignModePropertyDescriptor : BaseDesignModeItemDescriptor
	{

		#region Constructors: Protected

		protected BaseDesignModePropertyDescriptor() {
			PropertyType = PropertyType.String;
		}

		protected BaseDesignModePropertyDescriptor(PropertyInfo propertyInfo) : this() {
			SetPropertyInfo(propertyInfo);
		}

		protected BaseDesignModePropertyDescriptor(BaseDesignModePropertyDescriptor source) : base(source) {
			PropertyInfo = source.PropertyInfo;
			PropertyType = source.PropertyType;
			ExtendedPropertyType = source.ExtendedPropertyType;
			DefValue = source.DefValue;
			ValuesProvider = source.ValuesProvider;
			IsRequired = source.IsRequired;
			IsReadOnly = source.IsReadOnly;
			ViewName = source.ViewName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Class member the item describes.
		/// </summary>
		public PropertyInfo PropertyInfo { get; set; }

		/// <summary>
		/// Kind of the value.
		/// </summary>
		public PropertyType PropertyType { get; set; }

		/// <summary>
		/// Type of the value.
		/// </summary>
		public Type ExtendedPropertyType { get; set; }

		/// <summary>
		/// Default value.
		/// </summary>
		public object DefValue { get; set; }

		/// <summary>
		/// Provider of the available values.
		/// </summary>
		public WebServiceDesignModeValuesProvider ValuesProvider { get; set; }

		/// <summary>
		/// Whether a value is required.
		/// </summary>
		public bool IsRequired { get; set; }

		/// <summary>
		/// Whether the value is read only.
		/// </summary>
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// Name of the view the value is edited in.
		/// </summary>
		public string ViewName { get; set; }

		#endregion

		#region Methods: Internal

		internal void SetPropertyInfo(PropertyInfo propertyInfo) {
			PropertyInfo = propertyInfo;
			if (propertyInfo == null) {
				return;
			}
			if (string.IsNullOrEmpty(Name)) {
				Name = propertyInfo.Name;
			}
			ExtendedPropertyType = propertyInfo.PropertyType;
			PropertyType = GetPropertyType(propertyInfo.PropertyType);
			if (ExtendedPropertyType == typeof(Color) && DefValue is string) {
				// An attribute gives a colour's default as text; the descriptor keeps the colour, which
				// the callers' default value handlers read (PageSchemaControlType casts it to Color).
				DefValue = TypeDescriptor.GetProperties(propertyInfo.DeclaringType)[propertyInfo.Name].Converter
					.ConvertFromInvariantString((string)DefValue);
			}
			if (!propertyInfo.CanWrite) {
				IsReadOnly = true;
			}
		}

		internal void Apply(BaseDesignModePropertyAttribute attribute) {
			base.Apply(attribute);
			DefValue = attribute.DefValue;
			IsRequired = attribute.IsRequired;
			if (attribute.IsReadOnly) {
				IsReadOnly = true;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Gets the kind of a value of the given type.
		/// </summary>
		public static PropertyType GetPropertyType(Type type) {
			Type valueType = Nullable.GetUnderlyingType(type) ?? type;
			if (valueType == typeof(string) || valueType == typeof(Guid)) {
				return PropertyType.String;
			}
			if (valueType == typeof(bool)) {
				return PropertyType.Boolean;
			}
			if (valueType.IsEnum) {
				return PropertyType.List;
			}
			if (valueType == typeof(int) || valueType == typeof(long) || valueType == typeof(short) ||
					valueType == typeof(byte)) {
				return PropertyType.Integer;
			}
			if (valueType == typeof(decimal) || valueType == typeof(double) || valueType == typeof(float)) {
				return PropertyType.Numeric;
			}
			if (valueType == typeof(DateTime)) {
				return PropertyType.DateTime;
			}
			if (valueType == typeof(TimeSpan)) {
				return PropertyType.Time;
			}
			if (valueType == typeof(LocalizableString)) {
				return PropertyType.LocalizableString;
			}
			return PropertyType.Object;
		}

		/// <summary>
		/// Reads the value of the described member of the given object.
		/// </summary>
		public virtual object GetValue(object source) {
			return PropertyInfo == null ? null : PropertyInfo.GetValue(source, null);
		}

		/// <summary>
		/// Sets the value of the described member of the given object.
		/// </summary>
		public virtual void SetValue(object target, object value) {
			if (PropertyInfo == null) {
				throw new InvalidOperationException(string.Format("Property \"{0}\" has no member to set", Name));
			}
			PropertyInfo.SetValue(target, value, null);
		}

		#endregion

	}

	#endregion

}
