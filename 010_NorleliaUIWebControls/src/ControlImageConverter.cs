/*
 * Converts ControlImage values to and from a braced text form such as {source:Url,url:/img/a.png},
 * and into an InstanceDescriptor for designer code serialization. ConvertTo writes source first,
 * then only the non-empty fields, as comma-separated lowercase key:value pairs. ConvertFrom splits
 * that text back into pairs and sets the matching properties on a new ControlImage, so the two
 * methods form a round trip. CanConvertFrom and CanConvertTo announce string, and
 * InstanceDescriptor for output, and leave every other type to TypeConverter.
 */
namespace Norlelia.UI.WebControls
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Globalization;
	using System.Reflection;
	using System.Text;
	using Norlelia.Common;


	#region Class: ControlImageConverter

	/// <summary>
	/// Класс конвертера типов для класса ControlImage.
	/// </summary>
	public class ControlImageConverter : TypeConverter
	{

		#region Methods: Public

		/// <summary>
		/// Проверяет возможность конвертации типа.
		/// </summary>
		/// <returns>true если конвертация возможяна.</returns>
		/// <param name="context">см.<see cref="System.ComponentModel.TypeConverter.CanConvertFrom(System.ComponentModel.ITypeDescriptorContext, System.Type)"/></param>
		/// <param name="sourceType">см.<see cref="System.ComponentModel.TypeConverter.CanConvertFrom(System.ComponentModel.ITypeDescriptorContext, System.Type)"/></param>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			// String is the only source type handled here; any other type is left to the base
			// answer.
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Разбирает строковое представление объекта ControlImage и возвращает новый объект.
		/// </summary>
		/// <param name="context">см.<see cref="System.ComponentModel.TypeConverter.ConvertFrom(System.ComponentModel.ITypeDescriptorContext, System.Globalization.CultureInfo, object)"/></param>
		/// <param name="culture">см.<see cref="System.ComponentModel.TypeConverter.ConvertFrom(System.ComponentModel.ITypeDescriptorContext, System.Globalization.CultureInfo, object)"/></param>
		/// <param name="value">см.<see cref="System.ComponentModel.TypeConverter.ConvertFrom(System.ComponentModel.ITypeDescriptorContext, System.Globalization.CultureInfo, object)"/></param>
		/// <returns>Экземпляр ControlImage.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			// A null value throws here instead of being passed to the base converter.
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			// The check is for the exact type, so only a real string reaches the parser below.
			if (value.GetType() != typeof (string)) {
				return base.ConvertFrom(context, culture, value);
			}
			// If the text is not braced, this object comes back with all properties left at their
			// defaults.
			var control = new ControlImage();
			string content = (string) value;
			// Only text that both starts with '{' and ends with '}' is parsed; "source:Url"
			// without braces yields a default ControlImage.
			if (content.StartsWith("{", StringComparison.Ordinal) &&
				content.EndsWith("}", StringComparison.Ordinal)) {
				// TrimStart and TrimEnd remove every leading or trailing brace, so "{{a:b}}" is
				// reduced to "a:b".
				string trimValue = content.TrimStart('{');
				content = trimValue.TrimEnd('}');
				// Pairs are separated by commas, so a value that itself contains a comma ends up
				// split across two items.
				string[] propertieList = content.Split(',');
				foreach(string item in propertieList) {
					string[] item2 = item.Split(new[] {':'}, 2);
					// Keys are lowercased and trimmed so " EntityPrimaryColumnValue " still
					// matches; values are only trimmed, so string properties keep their case.
					string propertyName = item2[0].ToLower().Trim();
					string propertyValue = item2[1].Trim();
					// Unknown keys are ignored, and a key that appears twice is set twice, so the
					// later value wins.
					switch (propertyName) {
						case "source":
							// Source names are matched case-insensitively against the enum names
							// that ConvertTo writes, e.g. "ImageListSchema" becomes
							// "imagelistschema"; an unrecognised name leaves Source unchanged.
							switch (propertyValue.ToLower()) {
								case "imagelistschema":
									control.Source = ControlImageSource.ImageListSchema;
									break;
								case "imagelist":
									control.Source = ControlImageSource.ImageList;
									break;
								case "url":
									control.Source = ControlImageSource.Url;
									break;
								case "resourcemanager":
									control.Source = ControlImageSource.ResourceManager;
									break;
								case "entitycolumn":
									control.Source = ControlImageSource.EntityColumn;
									break;
							}
							break;
						case "schemauid":
							// new Guid throws FormatException on text that is not a Guid, and the
							// exception leaves this method with no result.
							control.SchemaUId = new Guid(propertyValue);
							break;
						case "itemuid":
							control.ItemUId = new Guid(propertyValue);
							break;
						case "imagelistuid":
							control.ImageListUId = new Guid(propertyValue);
							break;
						case "imageuid":
							control.ImageUId = new Guid(propertyValue);
							break;
						case "resourcemanagername":
							control.ResourceManagerName = propertyValue;
							break;
						case "resourceitemname":
							control.ResourceItemName = propertyValue;
							break;
						case "url":
							control.Url = propertyValue;
							break;
						case "entityprimarycolumnvalue":
							// ConvertTo writes this key as "entityprimarycolumnValue"; the earlier
							// lowercasing is what lets it match here.
							control.EntityPrimaryColumnValue = new Guid(propertyValue);
							break;
						case "entityschemacolumnuid":
							control.EntitySchemaColumnUId = new Guid(propertyValue);
							break;
						case "useprimaryimagecolumn":
							// Boolean.Parse accepts "True" or "false" in any case and throws
							// FormatException on other text.
							control.UsePrimaryImageColumn = Boolean.Parse(propertyValue);
							break;
					}
				}
			}
			return control;
		}

		/// <summary>
		/// Проверяет возможность преобразоавния в указанный тип.
		/// </summary>
		/// <returns>true если конвертация возможяна.</returns>
		/// <param name="context">см.<see cref="System.ComponentModel.TypeConverter.CanConvertTo(System.ComponentModel.ITypeDescriptorContext, System.Type)"/></param>
		/// <param name="destinationType">см.<see cref="System.ComponentModel.TypeConverter.CanConvertTo(System.ComponentModel.ITypeDescriptorContext, System.Type)"/></param>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			// InstanceDescriptor is announced so that designer serialization can ask for a
			// constructor call.
			return destinationType == typeof (string) ||
				destinationType == typeof (InstanceDescriptor) ||
				base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Преобразует тип в другой.
		/// </summary>
		/// <param name="context">см.<see cref="System.ComponentModel.TypeConverter.ConvertTo(System.ComponentModel.ITypeDescriptorContext, System.Globalization.CultureInfo, object, System.Type)"/></param>
		/// <param name="culture">см.<see cref="System.ComponentModel.TypeConverter.ConvertTo(System.ComponentModel.ITypeDescriptorContext, System.Globalization.CultureInfo, object, System.Type)"/></param>
		/// <param name="value">см.<see cref="System.ComponentModel.TypeConverter.ConvertTo(System.ComponentModel.ITypeDescriptorContext, System.Globalization.CultureInfo, object, System.Type)"/></param>
		/// <param name="destinationType">см.<see cref="System.ComponentModel.TypeConverter.ConvertTo(System.ComponentModel.ITypeDescriptorContext, System.Globalization.CultureInfo, object, System.Type)"/></param>
		/// <returns>Новый объект с целевым типом.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType) {
			if (destinationType == null) {
				throw new ArgumentNullException("destinationType");
			}
			// The cast happens before any destination check, so value must be a ControlImage even
			// when the call falls through to the base converter.
			var controlImage = (ControlImage) value;
			if (destinationType == typeof (InstanceDescriptor)) {
				// These types must match a ControlImage constructor exactly and in this order;
				// otherwise GetConstructor returns null.
				var methodParameters = new[] {
					typeof (ControlImageSource),
					typeof (Guid),
					typeof (Guid),
					typeof (Guid),
					typeof (Guid),
					typeof (string),
					typeof (string),
					typeof (string),
					typeof (Guid),
					typeof (Guid),
					typeof (bool),
				};
				ConstructorInfo constructorInfo = typeof (ControlImage).GetConstructor(methodParameters);
				if (constructorInfo != null) {
					// The arguments follow the order of methodParameters, which puts Url before
					// ResourceManagerName, unlike the order in the string form.
					var constructorParams = new Collection<object>
					{controlImage.Source,
						controlImage.SchemaUId,
						controlImage.ItemUId,
						controlImage.ImageListUId,
						controlImage.ImageUId,
						controlImage.Url,
						controlImage.ResourceManagerName,
						controlImage.ResourceItemName,
						controlImage.EntityPrimaryColumnValue,
						controlImage.EntitySchemaColumnUId,
						controlImage.UsePrimaryImageColumn
					};
					return new InstanceDescriptor(constructorInfo, constructorParams);
				}
				// Without a matching constructor, an empty string is returned in place of a
				// descriptor.
				return (string.Empty);
			}
			if (destinationType == typeof (string)) {
				var descriptor = new StringBuilder();
				descriptor.Append("{");
				// Source is always written first as its enum name, e.g. "{source:EntityColumn".
				descriptor.AppendFormat("source:{0}", controlImage.Source);
				// Guid fields are written only when GuidUtilities.IsNotEmpty accepts them; omitted
				// fields read back as defaults through ConvertFrom.
				if (GuidUtilities.IsNotEmpty(controlImage.SchemaUId)) {
					descriptor.AppendFormat(",schemauid:{0}", controlImage.SchemaUId);
				}
				if (GuidUtilities.IsNotEmpty(controlImage.ItemUId)) {
					descriptor.AppendFormat(",itemuid:{0}", controlImage.ItemUId);
				}
				if (GuidUtilities.IsNotEmpty(controlImage.ImageListUId)) {
					descriptor.AppendFormat(",imagelistuid:{0}", controlImage.ImageListUId);
				}
				if (GuidUtilities.IsNotEmpty(controlImage.ImageUId)) {
					descriptor.AppendFormat(",imageuid:{0}", controlImage.ImageUId);
				}
				// String fields are omitted when null or empty.
				if (!string.IsNullOrEmpty(controlImage.ResourceManagerName)) {
					descriptor.AppendFormat(",resourcemanagername:{0}", controlImage.ResourceManagerName);
				}
				if (!string.IsNullOrEmpty(controlImage.ResourceItemName)) {
					descriptor.AppendFormat(",resourceitemname:{0}", controlImage.ResourceItemName);
				}
				if (!string.IsNullOrEmpty(controlImage.Url)) {
					descriptor.AppendFormat(",url:{0}", controlImage.Url);
				}
				if (GuidUtilities.IsNotEmpty(controlImage.EntityPrimaryColumnValue)) {
					descriptor.AppendFormat(",entityprimarycolumnValue:{0}", controlImage.EntityPrimaryColumnValue);
				}
				if (GuidUtilities.IsNotEmpty(controlImage.EntitySchemaColumnUId)) {
					descriptor.AppendFormat(",entityschemacolumnuid:{0}", controlImage.EntitySchemaColumnUId);
				}
				// The flag is written only for the EntityColumn source; for example, EntityColumn
				// with UsePrimaryImageColumn true ends the text with
				// ",useprimaryimagecolumn:True}".
				if (controlImage.Source == ControlImageSource.EntityColumn) {
					descriptor.AppendFormat(",useprimaryimagecolumn:{0}", controlImage.UsePrimaryImageColumn);
				}
				descriptor.Append("}");
				return descriptor.ToString();
			}
			// Any destination other than string or InstanceDescriptor is left to the base
			// converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion

	}

	#endregion

}
