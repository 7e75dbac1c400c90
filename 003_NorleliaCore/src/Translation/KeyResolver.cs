/*
 * Builds and parses the string keys that identify translatable resources. Configuration keys have
 * the form Configuration:Schema:Item and data keys the form Data:Schema.Column:RecordGuid.
 * GetResourceKind tells the two apart by prefix, and the Parse methods split a key back into its
 * parts, throwing InvalidResourceKeyFormatException with a localized message when the shape does
 * not match.
 */
using Norlelia.Common;
using System;
using Norlelia.Core.Translation.Exception;

namespace Norlelia.Core.Translation {

	#region Class: KeyResolver
	internal class KeyResolver : IKeyResolver, IResourceKindResolver, IConfigurationKeyParser, IDataKeyParser {

		#region Constants: Private

		private const string KeyPartsSeparator = ":";
		private const string ColumnPathPartsSeparator = ".";
		private const string ConfigurationResourcePrefix = "Configuration";
		private const string DataResourcePrefix = "Data";

		#endregion

		#region Methods: Private

		/// <summary>
		/// A key must split into exactly three parts on the colon, so a schema, item or column name
		/// that itself contains a colon produces a key the Parse methods reject.
		/// </summary>
		private static bool GetIsRightKeyStructure(string[] keyParts) {
			return (keyParts.Length == 3);
		}
		
		private static bool GetIsRightColumnPathStructure(string[] columnPathParts) {
			return (columnPathParts.Length == 2);
		}
		
		#endregion

		#region Methods: Public

		/// <summary>
		/// The prefix test includes the trailing colon, so a key such as ConfigurationX:A:B matches
		/// neither kind and throws.
		/// </summary>
		public ResourceKind GetResourceKind(string resourceKey) {
			ValidateUtilities.CheckArgumentNullOrEmpty(resourceKey, "resourceKey");
			var configurationPrefix = ConfigurationResourcePrefix + KeyPartsSeparator;
			if (resourceKey.StartsWith(configurationPrefix)) {
				return ResourceKind.Configuration;
			}
			var dataPrefix = DataResourcePrefix + KeyPartsSeparator;
			if (resourceKey.StartsWith(dataPrefix)) {
				return ResourceKind.Data;
			}
			var message = string.Format(new LocalizableString(GetType().Assembly.GetName().Name,
					"Translation.Exception.UnableToIdentifyResourceKindByKey"), resourceKey);
			throw new InvalidResourceKeyFormatException(message);
		}
		
		public string CreateConfigurationResourceKey(string schemaName, string resourceItemName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			ValidateUtilities.CheckArgumentNullOrEmpty(resourceItemName, "resourceItemName");
			// For schema Contact and item Caption this yields Configuration:Contact:Caption.
			var fullName = string.Join(KeyPartsSeparator,
					new[] {ConfigurationResourcePrefix, schemaName, resourceItemName});
			return fullName;
		}

		public string CreateDataResourceKey(string schemaName, string columnName, Guid dataKey) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			ValidateUtilities.CheckArgumentNullOrEmpty(columnName, "columnName");
			ValidateUtilities.CheckArgumentEmpty(dataKey, "dataKey");
			// The record id is formatted by Guid's default hyphenated form, which contains no
			// colon, so the key still has three parts; for Contact, Name and record id g the
			// result is Data:Contact.Name:g.
			var columnPath = string.Join(ColumnPathPartsSeparator, new[] {schemaName, columnName});
			return string.Join(KeyPartsSeparator, new object[] { DataResourcePrefix, columnPath, dataKey });
		}
		
		/// <summary>
		/// Only the number of parts is checked; the first part is not compared with the
		/// configuration prefix, so the second and third parts of any three-part key become the
		/// schema and item names.
		/// </summary>
		public IConfigurationResourceInfo ParseConfigurationKey(string resourceKey) {
			ValidateUtilities.CheckArgumentNullOrEmpty(resourceKey, "resourceKey");
			var keyParts = resourceKey.Split(KeyPartsSeparator.ToCharArray());
			var isRightKeyStructure = GetIsRightKeyStructure(keyParts);
			if (isRightKeyStructure) {
				var schemaName = keyParts[1];
				var resourceItemName = keyParts[2];
				return new ConfigurationResourceInfo(schemaName, resourceItemName);
			}
			var message = string.Format(new LocalizableString(GetType().Assembly.GetName().Name,
					"Translation.Exception.InvalidKeyStructure"), ConfigurationResourcePrefix, resourceKey);
			throw new InvalidResourceKeyFormatException(message);
		}
		
		/// <summary>
		/// Checks run in order: three colon parts, then a column path with exactly one dot, then a
		/// GUID in the last part. Data:Contact.Name:g parses to schema Contact, column Name and
		/// record g, while Data:Contact:g fails the column path check.
		/// </summary>
		public IDataResourceInfo ParseDataKey(string resourceKey) {
			ValidateUtilities.CheckArgumentNullOrEmpty(resourceKey, "resourceKey");
			var keyParts = resourceKey.Split(KeyPartsSeparator.ToCharArray());
			var isRightKeyStructure = GetIsRightKeyStructure(keyParts);
			if (!isRightKeyStructure) {
				throw new InvalidResourceKeyFormatException(string.Format(
						new LocalizableString(GetType().Assembly.GetName().Name,
						"Translation.Exception.InvalidKeyStructure"), DataResourcePrefix, resourceKey));
			}
			var columnPath = keyParts[1];
			var columnPathParts = columnPath.Split(ColumnPathPartsSeparator.ToCharArray());
			var isRightColumnPathStructure = GetIsRightColumnPathStructure(columnPathParts);
			if (!isRightColumnPathStructure) {
				throw new InvalidResourceKeyFormatException(string.Format(
						new LocalizableString(GetType().Assembly.GetName().Name,
						"Translation.Exception.InvalidColumnPathStructure"), columnPath));
			}
			var dataKeyGuid = keyParts[2];
			Guid key;
			if (!Guid.TryParse(dataKeyGuid, out key)) {
				throw new InvalidResourceKeyFormatException(string.Format(
						new LocalizableString(GetType().Assembly.GetName().Name,
						"Translation.Exception.InvalidDataKeyStructure"), dataKeyGuid));
			}
			var schemaName = columnPathParts[0];
			var columnName = columnPathParts[1];
			return new DataResourceInfo(schemaName, columnName, key);
		}

		#endregion

	}
	#endregion
	
}
