/*
 * Replaces the stored localized values of one schema, package and culture in SysLocalizableValue.
 * WriteResources looks up the culture's id from the culture provider and deletes the existing rows
 * for that schema, package and culture. It then inserts one row for each string or image resource
 * that has a value for the culture. The insert and delete statements are built lazily on first use
 * and kept on the instance. Each call only sets their parameter values and passes them to the
 * query executor, so values from one call are overwritten by the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Norlelia.Common;
using Norlelia.Common.Culture;
using Norlelia.Core.DB;

namespace Norlelia.Core.ResourceProviders {
	#region Class: ConfigurationResourceDBWriter

	internal class ConfigurationResourceDBWriter : IConfigurationResourceDBWriter {
		#region Constants: Private

		private const string MediumTextValueType = "MediumText";
		private const string MaxSizeTextValueType = "MaxSizeText";
		private const string GuidValueType = "Guid";
		private const string IntegerValueType = "Integer";
		private const string DateTimeValueType = "DateTime";
		private const string BinaryValueType = "Binary";
		private const string IdParameter = "IdParameter";
		private const string ValueParameter = "ValueParameter";
		private const string KeyParameter = "KeyParameter";
		private const string PackageIdParameter = "PackageIdParameter";
		private const string SchemaIdParameter = "SchemaIdParameter";
		private const string CultureIdParameter = "CultureIdParameter";
		private const string ImageDataParameter = "ImageDataParameter";
		private const string ResourceTypeParameter = "ResourceTypeParameter";
		private const string CreatedOnParameter = "CreatedOnParameter";
		private const string CreatedByIdParameter = "CreatedByIdParameter";
		private const string ModifiedOnParameter = "ModifiedOnParameter";
		private const string ModifiedByIdParameter = "ModifiedByIdParameter";

		#endregion

		#region Fields: Private

		private readonly IAppCultureProvider _cultureProvider;
		private readonly IQueryExecutor _queryExecutor;
		private readonly ICurrentUserInfo _currentUserInfo;
		private Insert _stringResourceInsert;
		private Insert _imageResourceInsert;
		private Delete _cultureResourcesDelete;
		/// <summary>
		/// Cultures are read from the provider once per writer instance, so cultures added later
		/// are not seen by it.
		/// </summary>
		private IEnumerable<AppCultureInfo> _allCultures;

		#endregion

		#region Constructors: Public

		public ConfigurationResourceDBWriter(IAppCultureProvider cultureProvider, IQueryExecutor queryExecutor,
				ICurrentUserInfo currentUserInfo) {
			ValidateUtilities.CheckArgumentNull(cultureProvider, "cultureProvider");
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(currentUserInfo, "currentUserInfo");
			_cultureProvider = cultureProvider;
			_queryExecutor = queryExecutor;
			_currentUserInfo = currentUserInfo;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Created on first access and then reused; parameters are initialized once, when the
		/// statement is created.
		/// </summary>
		private Insert StringResourceInsert {
			get { return _stringResourceInsert ?? (_stringResourceInsert = CreateStringResourceInsert()); }
		}

		private Insert ImageResourceInsert {
			get { return _imageResourceInsert ?? (_imageResourceInsert = CreateImageResourceInsert()); }
		}

		private Delete CultureResourcesDelete {
			get { return _cultureResourcesDelete ?? (_cultureResourcesDelete = CreateCultureResourcesDelete()); }
		}

		private IEnumerable<AppCultureInfo> AllCultures {
			get { return _allCultures ?? (_allCultures = _cultureProvider.GetAllCultures()); }
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Holds the columns shared by string and image rows. Every column except IsChanged is a
		/// named parameter, set for each row by InitializeInsertColumns and the Insert…Resource
		/// methods.
		/// </summary>
		private Insert CreateResourceBaseInsert() {
			return new Insert()
				.Into("SysLocalizableValue")
				.Set("Id", new QueryParameter(IdParameter, null, GuidValueType))
				.Set("CreatedOn", new QueryParameter(CreatedOnParameter, null, DateTimeValueType))
				.Set("CreatedById", new QueryParameter(CreatedByIdParameter, null, GuidValueType))
				.Set("ModifiedOn", new QueryParameter(ModifiedOnParameter, null, DateTimeValueType))
				.Set("ModifiedById", new QueryParameter(ModifiedByIdParameter, null, GuidValueType))
				.Set("SysPackageId", new QueryParameter(PackageIdParameter, null, GuidValueType))
				.Set("SysSchemaId", new QueryParameter(SchemaIdParameter, null, GuidValueType))
				.Set("SysCultureId", new QueryParameter(CultureIdParameter, null, GuidValueType))
				.Set("Key", new QueryParameter(KeyParameter, null, MediumTextValueType))
				// The column is boolean in PostgreSQL, which takes no 1 for it.
				.Set("IsChanged", Column.Const(true))
				.Set("ResourceType", new QueryParameter(ResourceTypeParameter, null, IntegerValueType));
		}

		private Insert CreateStringResourceInsert() {
			Insert insert = CreateResourceBaseInsert();
			// String rows fill Value and leave ImageData out; the image insert does the reverse.
			insert.Set("Value", new QueryParameter(ValueParameter, null, MaxSizeTextValueType));
			insert.InitializeParameters();
			return insert;
		}

		private Insert CreateImageResourceInsert() {
			Insert insert = CreateResourceBaseInsert();
			insert.Set("ImageData", new QueryParameter(ImageDataParameter, null, BinaryValueType));
			insert.InitializeParameters();
			return insert;
		}

		/// <summary>
		/// Matches rows by package, schema and culture together, so rows of other cultures for the
		/// same schema and package are kept.
		/// </summary>
		private Delete CreateCultureResourcesDelete() {
			Delete delete =
				new Delete().From("SysLocalizableValue")
					.Where("SysPackageId").IsEqual(new QueryParameter(PackageIdParameter, null, GuidValueType))
					.And("SysSchemaId").IsEqual(new QueryParameter(SchemaIdParameter, null, GuidValueType))
					.And("SysCultureId").IsEqual(new QueryParameter(CultureIdParameter, null, GuidValueType)) as
					Delete;
			delete.InitializeParameters();
			return delete;
		}

		private void DeleteResourcesByCulture(Guid schemaId, Guid packageId, Guid cultureId) {
			CultureResourcesDelete.SetParameterValue(PackageIdParameter, packageId);
			CultureResourcesDelete.SetParameterValue(SchemaIdParameter, schemaId);
			CultureResourcesDelete.SetParameterValue(CultureIdParameter, cultureId);
			_queryExecutor.Execute(CultureResourcesDelete);
		}

		/// <summary>
		/// Sets the columns common to both inserts: a fresh Guid as Id for each row, one UtcNow
		/// value for both the created and modified times, and the current user as creator and
		/// modifier.
		/// </summary>
		private void InitializeInsertColumns(Insert insert, Guid schemaId, Guid packageId, Guid cultureId) {
			DateTime utcNow = DateTime.UtcNow;
			Guid currentUserId = _currentUserInfo.UserId;
			insert.SetParameterValue(IdParameter, Guid.NewGuid());
			insert.SetParameterValue(CreatedOnParameter, utcNow);
			insert.SetParameterValue(CreatedByIdParameter, currentUserId);
			insert.SetParameterValue(ModifiedOnParameter, utcNow);
			insert.SetParameterValue(ModifiedByIdParameter, currentUserId);
			insert.SetParameterValue(PackageIdParameter, packageId);
			insert.SetParameterValue(SchemaIdParameter, schemaId);
			insert.SetParameterValue(CultureIdParameter, cultureId);
		}

		private void InsertStringResource(string key, string value, Guid schemaId, Guid packageId, Guid cultureId) {
			InitializeInsertColumns(StringResourceInsert, schemaId, packageId, cultureId);
			StringResourceInsert.SetParameterValue(ValueParameter, value);
			StringResourceInsert.SetParameterValue(KeyParameter, key);
			// ResourceType records the kind of value: string rows store
			// LocalizableResourceType.String, while image rows store Vector or Raster.
			StringResourceInsert.SetParameterValue(ResourceTypeParameter, (int)LocalizableResourceType.String);
			_queryExecutor.Execute(StringResourceInsert);
		}

		/// <summary>
		/// Maps the image's content type to the stored resource type, Vector to Vector and Raster
		/// to Raster. Any other value throws UnsupportedTypeException with the content type's name.
		/// </summary>
		private LocalizableResourceType ConvertImageContentTypeToResourceType(NorleliaImageContentType contentType) {
			switch (contentType) {
				case NorleliaImageContentType.Vector:
					return LocalizableResourceType.Vector;
				case NorleliaImageContentType.Raster:
					return LocalizableResourceType.Raster;
				default:
					throw new UnsupportedTypeException(contentType.ToString());
			}
		}

		private void InsertImageResource(string key, NorleliaImage value, Guid schemaId, Guid packageId,
				Guid cultureId) {
			// Conversion and type mapping run before any parameter is set, so an unsupported image
			// throws without executing the insert for that image.
			byte[] imageData = value.ToByteArray();
			LocalizableResourceType resourceType = ConvertImageContentTypeToResourceType(value.ContentType);
			InitializeInsertColumns(ImageResourceInsert, schemaId, packageId, cultureId);
			ImageResourceInsert.SetParameterValue(KeyParameter, key);
			ImageResourceInsert.SetParameterValue(ImageDataParameter, imageData);
			ImageResourceInsert.SetParameterValue(ResourceTypeParameter, (int)resourceType);
			_queryExecutor.Execute(ImageResourceInsert);
		}

		/// <summary>
		/// Casts the untyped resource to LocalizableValue&lt;T&gt; and reads its value for the
		/// culture. It inserts the value under the resource's item name only when
		/// getIsNotEmptyValue accepts it.
		/// </summary>
		private void InsertResource<T>(LocalizableValue resource, CultureInfo culture,
				Func<T, bool> getIsNotEmptyValue, Action<string, T> insertValue) where T : class {
			var typedResource = (LocalizableValue<T>)resource;
			T value = typedResource.GetCultureValue(culture, false);
			if (getIsNotEmptyValue(value)) {
				string key = typedResource.ResourceItemName;
				insertValue(key, value);
			}
		}

		/// <summary>
		/// FirstOrDefault yields Guid.Empty when no culture equals the given one, and that empty id
		/// becomes a CultureNotFoundException with a localized message naming the culture. For
		/// example, a culture the provider does not return makes WriteResources throw before
		/// anything is deleted.
		/// </summary>
		private Guid GetCultureId(CultureInfo culture) {
			Guid cultureId = AllCultures
				.Where(info => culture.Equals(info.CultureInfo))
				.Select(info => info.Id)
				.FirstOrDefault();
			if (cultureId.IsNotEmpty()) {
				return cultureId;
			}
			var exceptionText = string.Format(
				(string)new LocalizableString("Norlelia.Core",
					"ConfigurationResourceDBWriter.Exception.CanNotGetCultureId"),
				culture.Name);
			throw new CultureNotFoundException(exceptionText);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Arguments are checked first: resources and culture must not be null, and both ids must
		/// not be empty.
		/// </summary>
		public void WriteResources(LocalizableValueCollection resources, CultureInfo culture, Guid baseSchemaId, Guid packageId) {
			ValidateUtilities.CheckArgumentNull(resources, "resources");
			ValidateUtilities.CheckArgumentNull(culture, "culture");
			ValidateUtilities.CheckArgumentEmpty(baseSchemaId, "baseSchemaId");
			ValidateUtilities.CheckArgumentEmpty(packageId, "packageId");
			Guid cultureId = GetCultureId(culture);
			// The delete runs before the inserts, so the written set replaces, rather than adds
			// to, what was stored for this schema, package and culture.
			DeleteResourcesByCulture(baseSchemaId, packageId, cultureId);
			foreach (LocalizableValue resource in resources) {
				if (resource is LocalizableString) {
					InsertResource<string>(resource, culture,
							value => value.IsNotNullOrEmpty(),
							(key, value) => InsertStringResource(key, value, baseSchemaId, packageId, cultureId));
				} else {
					if (resource is LocalizableImage) {
						// Null images are skipped; resources that are neither strings nor images
						// are ignored.
						InsertResource<NorleliaImage>(resource, culture,
								value => value != null,
								(key, value) => InsertImageResource(key, value, baseSchemaId, packageId, cultureId));
					}
				}
			}
		}

		#endregion
	}

	#endregion
}
