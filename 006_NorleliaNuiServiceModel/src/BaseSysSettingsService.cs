/*
 * Handles system setting requests through one UserConnection: it creates, updates and deletes
 * setting records, reads and sets their access rights, clears the settings cache, saves values and
 * returns values with type details. Each InternalPost overload takes one request type and builds
 * the matching response. Most paths branch on GlobalAppSettings.FeatureUseSysSettingsEngine: when
 * it is on, reads and writes go through the static rights-checking SysSettings calls or through
 * unfiltered entities; when it is off, they go through a SysSettings entity loaded with
 * FetchOrCreate. Values pass rule checks and type conversion before they are saved.
 */
namespace Norlelia.Nui.ServiceModel
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Security;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.SystemSettings.Objects;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;
	using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;

	public class BaseSysSettingsService
	{
		#region Constructors: Public

		public BaseSysSettingsService(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// The connection every method uses for managers, settings and cache. It has a setter, so
		/// assigning it changes the connection used by later calls on the same instance.
		/// </summary>
		internal UserConnection UserConnection { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Finds the data value type registered under the setting's value type name and returns the
		/// name of its .NET value type, which is sent to the client as TypeName.
		/// </summary>
		private string GetTypeName(string valueTypeName) {
			string typeName = UserConnection.DataValueTypeManager.GetInstanceByName(valueTypeName).ValueType.Name;
			return typeName;
		}
		
		/// <summary>
		/// Returns an empty string unless the setting is a lookup, has a reference schema, has a
		/// non-null value and that value matches a row. The value is used as the primary key of the
		/// reference schema, and only the schema's primary display column is queried and returned.
		/// </summary>
		private string GetLookupDisplayValue(SysSettings sysSettingsItem) {
			string value = string.Empty;
			if (!(sysSettingsItem.IsLookupType)) {
				return value;
			}
			if (sysSettingsItem.IsLookupType && sysSettingsItem.ReferenceSchemaUId.IsEmpty()) {
				return value;
			}
			// On the engine path the read is rights-checked, so a SecurityException raised here
			// reaches the catch in the QuerySysSettings handler.
			object settingValue = GlobalAppSettings.FeatureUseSysSettingsEngine
				? SysSettings.GetValueWithRightsChecking(UserConnection, sysSettingsItem.Code)
				: sysSettingsItem.GetValue();
			if (settingValue == null) {
				return value;
			}
			EntitySchema schema = UserConnection.EntitySchemaManager.GetInstanceByUId(sysSettingsItem.ReferenceSchemaUId);
			EntitySchemaQuery esqSysSetting = new EntitySchemaQuery(schema);
			EntitySchemaQueryColumn column = esqSysSetting.AddColumn(schema.PrimaryDisplayColumn.Name);
			Entity entity = esqSysSetting.GetEntity(UserConnection, settingValue);
			if (entity == null) {
				return value;
			}
			value = entity.GetTypedColumnValue<string>(column.Name);
			return value;
		}

		private bool GetIsDateTimeDataValueType(DataValueType valueType) {
			return valueType == DataValueType.Date || valueType == DataValueType.DateTime ||
					valueType == DataValueType.Time;
		}

		/// <summary>
		/// Returns false on the engine path when no setting has this code, and throws when system
		/// operations are restricted. When isPersonal is true the current user's value is set;
		/// otherwise the default value is set. The legacy path always converts the value, saves
		/// DefValue to the database for defaults and counts SetValue as success for personal
		/// values. It resets the cached setting only after a successful write.
		/// </summary>
		private bool SetSysSettingValue(string code, object value, bool isPersonal = false) {
			if (GlobalAppSettings.FeatureUseSysSettingsEngine) {
				ISysSettings sysSettings = SysSettings.Fetch(UserConnection, code);
				if (sysSettings == null) {
					return false;
				}
				if (UserConnection.IsSystemOperationsRestricted) {
					throw new SystemOperationRestrictedException();
				}
				// The raw value is converted here only when the engine's own data value type
				// converter is turned off, so the value is never converted twice.
				if (!GlobalAppSettings.UseDataValueTypeConverterInSysSettingsEngine) {
					var valueType = sysSettings.ValueTypeName.GetDataValueType();
					value = ConvertToTypedSettingsValue(valueType, value);
				}
				if (isPersonal) {
					return SysSettings.SetValueWithRightsChecking(UserConnection, code, value);
				} else {
					return SysSettings.SetDefValueWithRightsChecking(UserConnection, code, value);
				}
			}
			bool result = false;
			var sysSettingsItem = new SysSettings(UserConnection);
			if (sysSettingsItem.FetchOrCreate(code)) {
				var valueType = sysSettingsItem.ValueTypeName.GetDataValueType();
				var typedValue = ConvertToTypedSettingsValue(valueType, value);
				if (!isPersonal) {
					sysSettingsItem.DefValue = typedValue;
					result = sysSettingsItem.Save();
				} else {
					sysSettingsItem.SetValue(typedValue);
					result = true;
				}
				if (result) {
					UserConnection.ResetSettingsCache(code);
				}
			}
			return result;
		}

		/// <summary>
		/// Turns a raw client value into the type the setting stores. For example, Integer "42"
		/// becomes 42, Boolean "true" becomes true, and a Blob base64 string becomes a MemoryStream
		/// over the decoded bytes. A null Boolean gives false and a null Integer gives 0 through
		/// Convert. Date and time values arrive as JSON strings and are parsed with
		/// Json.Deserialize. Other types pass through unchanged.
		/// </summary>
		private object ConvertToTypedSettingsValue(DataValueType dataValueType, object value) {
			switch (dataValueType) {
				case DataValueType.DateTime:
				case DataValueType.Date:
				case DataValueType.Time:
					if (value == null) {
						return null;
					}
					object dateTime = Json.Deserialize(value as string);
					return dateTime.ValueAsType<DateTime>();
				case DataValueType.Blob:
					if (value == null) {
						return null;
					}
					return new MemoryStream(Convert.FromBase64String(value as string));
				case DataValueType.Boolean:
					return Convert.ToBoolean(value);
				case DataValueType.Integer:
					return Convert.ToInt32(value);
				default:
					return value;
			}
		}

		/// <summary>
		/// Both insert and update requests are passed here. An empty ReferenceSchemaUId is stored
		/// as null, so a setting that is not a lookup keeps no reference schema.
		/// </summary>
		private void SetSysSettingColumnValues(SysSettings sysSettingsItem, SysSettingSaveRequest query) {
			sysSettingsItem.SetColumnValue("Name", query.Name);
			sysSettingsItem.SetColumnValue("Code", query.Code);
			sysSettingsItem.SetColumnValue("Description", query.Description);
			sysSettingsItem.SetColumnValue("IsPersonal", query.IsPersonal);
			sysSettingsItem.SetColumnValue("IsCacheable", query.IsCacheable);
			sysSettingsItem.SetColumnValue("ValueTypeName", query.ValueTypeName);
			sysSettingsItem.SetColumnValue("IsSSPAvailable", query.IsSSPAvailable);
			Guid emptyId = Guid.Empty;
			if (emptyId.Equals(query.ReferenceSchemaUId)) {
				sysSettingsItem.SetColumnValue("ReferenceSchemaUId", null);
				return;
			}
			sysSettingsItem.SetColumnValue("ReferenceSchemaUId", query.ReferenceSchemaUId);
		}

		private void CheckSysSettingRules(SysSettingRule sysSettingRule, object sysSettingValue) {
			SysSettingRuleUtilities.CheckSysSettingRules(sysSettingRule, sysSettingValue);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Default column values are set first, so a non-empty request Id overwrites the generated
		/// one. The response always reports Success true; RowsAffected is 1 only if the save
		/// succeeded, and Id is the supplied or generated key.
		/// </summary>
		protected internal InsertSysSettingResponse InternalPost(InsertSysSettingRequest insertSysSettingRequest) {
			var rowsAffected = 0;
			var sysSetting = GlobalAppSettings.FeatureUseSysSettingsEngine
				? new SysSettings(UserConnection, withFilter: false)
				: new SysSettings(UserConnection);
			sysSetting.SetDefColumnValues();
			if (insertSysSettingRequest.Id.IsNotEmpty()) {
				sysSetting.SetColumnValue("Id", insertSysSettingRequest.Id);
			}
			SetSysSettingColumnValues(sysSetting, insertSysSettingRequest);
			if (sysSetting.Save()) {
				rowsAffected++;
			}
			return new InsertSysSettingResponse {
				Success = true, RowsAffected = rowsAffected, Id = sysSetting.GetTypedColumnValue<Guid>("Id")
			};
		}
		
		/// <summary>
		/// The engine path loads only an existing record by Id with the additional filter columns.
		/// The legacy path uses FetchOrCreate. Success is true even when nothing was saved, so
		/// callers must check RowsAffected, which is 1 or 0.
		/// </summary>
		protected internal UpdateSysSettingResponse InternalPost(UpdateSysSettingRequest updateSysSettingRequest) {
			bool fetched;
			SysSettings sysSetting;
			if (GlobalAppSettings.FeatureUseSysSettingsEngine) {
				sysSetting = new SysSettings(UserConnection, withFilter: false);
				fetched = sysSetting.FetchFromDB(updateSysSettingRequest.Id, useAdditionalColumnsForFilter: true);
			} else {
				sysSetting = new SysSettings(UserConnection);
				fetched = sysSetting.FetchOrCreate(updateSysSettingRequest.Id);
			}
			if (fetched) {
				SetSysSettingColumnValues(sysSetting, updateSysSettingRequest);
				if (sysSetting.Save()) {
					return new UpdateSysSettingResponse {
						Success = true, RowsAffected = 1
					};
				}
			}
			return new UpdateSysSettingResponse {
				Success = true, RowsAffected = 0
			};
		}
		
		/// <summary>
		/// An Id is counted only when both the fetch and the delete succeed. An empty Id list gives
		/// RowsAffected 0 and still Success true.
		/// </summary>
		protected internal DeleteSysSettingResponse InternalPost(DeleteSysSettingRequest deleteSysSettingRequest) {
			var rowsAffected = 0;
			foreach (Guid primaryColumnValue in deleteSysSettingRequest.PrimaryColumnValues) {
				if (GlobalAppSettings.FeatureUseSysSettingsEngine) {
					var sysSetting = new SysSettings(UserConnection, withFilter: false);
					if (sysSetting.FetchFromDB(primaryColumnValue, useAdditionalColumnsForFilter: true) &&
					    sysSetting.Delete(primaryColumnValue)) {
						rowsAffected++;
					}
				} else {
					var sysSetting = new SysSettings(UserConnection);
					if (sysSetting.FetchOrCreate(primaryColumnValue) && sysSetting.Delete(primaryColumnValue)) {
						rowsAffected++;
					}
				}
			}
			return new DeleteSysSettingResponse {
				Success = true, RowsAffected = rowsAffected
			};
		}

		/// <summary>
		/// RowsAffected is always 1. The rights-checked call decides whether the current user may
		/// read the setting's rights.
		/// </summary>
		protected internal GetSysSettingsRightsResponse InternalPost(GetSysSettingsRightsRequest getSysSettingsRightsRequest) {
			ISysSettingsRights sysSettingsRights = SysSettings.GetSysSettingsRightsWithRightsChecking(
				UserConnection, getSysSettingsRightsRequest.SysSettingsCode);
			int rowsAffected = 1;
			return new GetSysSettingsRightsResponse {
				Success = true,
				RowsAffected = rowsAffected,
				ReadOperationCode = sysSettingsRights.ReadOperationCode,
				ReadWriteOperationCode = sysSettingsRights.ReadWriteOperationCode
			};
		}

		/// <summary>
		/// Success and RowsAffected both follow the result of the rights-checked set, so a refused
		/// or failed change gives false and 0.
		/// </summary>
		protected internal SetSysSettingsRightsResponse InternalPost(SetSysSettingsRightsRequest setSysSettingsRightsRequest) {
			var rights = new SysSettingsRights(setSysSettingsRightsRequest.ReadOperationCode, setSysSettingsRightsRequest.ReadWriteOperationCode);
			bool rightsSetted = SysSettings.SetSysSettingsRightsWithRightsChecking(UserConnection, setSysSettingsRightsRequest.SysSettingsCode, rights);
			int rowsAffected = rightsSetted ? 1 : 0;
			return new SetSysSettingsRightsResponse {
				Success = rightsSetted,
				RowsAffected = rowsAffected
			};
		}

		/// <summary>
		/// Clearing goes through the rights-checked call, and its result is returned as Success.
		/// </summary>
		protected internal ClearSysSettingsCacheResponse InternalPost(ClearSysSettingsCacheRequest clearSysSettingsCacheRequest) {
			bool resultSuccessfull = SysSettings.ClearCacheWithRightsChecking(UserConnection);
			return new ClearSysSettingsCacheResponse {
				Success = resultSuccessfull
			};
		}

		/// <summary>
		/// Each value is checked against every application rule whose key equals the setting code,
		/// then saved. If a rule check throws, settings handled earlier in the loop stay saved.
		/// SaveResult maps each code to its save result and throws on a repeated code, because
		/// Dictionary.Add rejects duplicate keys.
		/// </summary>
		protected internal PostSysSettingsValuesResponse InternalPost(PostSysSettingsValues postSysSettingsValues) {
			IEnumerable<SysSettingRule> sysSettingRules = UserConnection.AppConnection.SysSettingRules;
			var result = new PostSysSettingsValuesResponse {
				SaveResult = new Dictionary<string, bool>()
			};
			foreach (var sysSetting in postSysSettingsValues.SysSettingsValues) {
				foreach (SysSettingRule sysSettingRule in sysSettingRules.Where(rule => rule.Key == sysSetting.Key)) {
					CheckSysSettingRules(sysSettingRule, sysSetting.Value);
				}
				bool saveResult = SetSysSettingValue(sysSetting.Key, sysSetting.Value, postSysSettingsValues.IsPersonal);
				result.SaveResult.Add(sysSetting.Key, saveResult);
			}
			return result;
		}

		/// <summary>
		/// Each requested name is looked up separately. Names that are not found, or fail with
		/// ItemNotFoundException, go to NotFoundSettings; SecurityException failures go to
		/// RestrictedSettings. When ContinueIfError is false, either exception is rethrown and no
		/// response is built. RowsAffected is the number of values returned.
		/// </summary>
		protected internal QuerySysSettingsResponse InternalPost(QuerySysSettings querySysSettings) {
			var inaccessibleSettings = new List<string>();
			var restrictedSettings = new List<string>();
			var result = new QuerySysSettingsResponse {
				Success = true, Values = new Dictionary<string, QuerySysSettingsItem>(querySysSettings.SysSettingsNameCollection.Count)
			};
			//QuerySysSettings queries by "code" column by default
			string columnName = querySysSettings.ColumnName;
			if (string.IsNullOrEmpty(columnName)) {
				columnName = "Code";
			}
			foreach (string settingsName in querySysSettings.SysSettingsNameCollection) {
				var sysSetting = new SysSettings(UserConnection);
				bool fetched = sysSetting.FetchFromDB(columnName, settingsName,
					useAdditionalColumnsForFilter: true);
				if (!fetched) {
					inaccessibleSettings.Add(settingsName);
					continue;
				}
				string valueTypeName = sysSetting.ValueTypeName;
				var isSettingValueSecure = valueTypeName == "SecureText";
				// SecureText settings are skipped without appearing in any list when secure
				// settings are not allowed on the client.
				if (!GlobalAppSettings.UseSecureSettingsOnClient && isSettingValueSecure) {
					continue;
				}
				try {
					object value = GlobalAppSettings.FeatureUseSysSettingsEngine
						? SysSettings.GetValueWithRightsChecking(UserConnection, sysSetting.Code)
						: sysSetting.GetValue();
					DataValueType valueType = valueTypeName.GetDataValueType();
					// Date, DateTime and Time values are serialized as UTC so the client receives
					// one fixed format.
					if (GetIsDateTimeDataValueType(valueType)) {
						value = DateTimeDataValueType.Serialize(value, TimeZoneInfo.Utc);
					}
					string valueName = GetTypeName(valueTypeName);
					var sysSettingsItem = new QuerySysSettingsItem {
						Id = sysSetting.Id,
						IsCacheable = sysSetting.IsCacheable,
						Value = value,
						DataValueType = valueType,
						TypeName = valueName,
						Name = sysSetting.Name,
						Code = sysSetting.Code
					};
					// Only Lookup and Enum settings get DisplayValue, which is the reference row's
					// primary display text or an empty string.
					if (valueType == DataValueType.Lookup || valueType == DataValueType.Enum) {
						object displayValue = GetLookupDisplayValue(sysSetting);
						sysSettingsItem.DisplayValue = displayValue;
					}
					// Values is keyed by the requested name. A repeated name makes Add throw an
					// exception that neither catch handles, so it propagates.
					result.Values.Add(settingsName, sysSettingsItem);
				} catch (SecurityException) {
					if (querySysSettings.ContinueIfError) {
						restrictedSettings.Add(settingsName);
					} else {
						throw;
					}
				} catch (ItemNotFoundException) {
					if (querySysSettings.ContinueIfError) {
						inaccessibleSettings.Add(settingsName);
					} else {
						throw;
					}
				}
			}
			result.RowsAffected = result.Values.Count;
			result.RestrictedSettings = restrictedSettings.ToArray();
			result.NotFoundSettings = inaccessibleSettings.ToArray();
			return result;
		}

		#endregion
	}
}
