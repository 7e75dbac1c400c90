/*
 * Serves schema designer calls over ServiceStack: it saves, removes, loads and creates design
 * copies of entity and client unit schemas, runs batched designer operations, and reads or writes
 * per-user properties of schema manager items. Every public Post handler takes the same static
 * lock, directly or through PostDesignSchema, so calls from all instances and requests run one at
 * a time. The user connection is read lazily from the HTTP session and cached per instance, and
 * the schema managers, the user property helper and item lookup all go through it. Most handlers
 * catch exceptions and return them in ErrorInfo instead of throwing; only some of them also log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using Common.Logging;
using Newtonsoft.Json;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Entities;
using Norlelia.Core.ConfigurationBuild;
using Norlelia.Nui.ServiceModel.DataContract;
using Norlelia.Nui.ServiceModel.Extensions;
using ServiceStack.ServiceInterface;
using ServiceStack.ServiceHost;
using System.Web;
using EntitySchema = Norlelia.Nui.ServiceModel.DataContract.EntitySchema;
using ClientUnitSchema = Norlelia.Nui.ServiceModel.DataContract.ClientUnitSchema;

namespace Norlelia.Nui.ServiceModel.WebService
{
	#region Class: ManagerService

	public class ManagerService : ServiceStack.ServiceInterface.Service
	{
		#region Properties: Private

		/// <summary>
		/// Shared by all instances; both WriteErrorLog overloads and the client unit save trace
		/// write to it at Error level.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("Norlelia");

		/// <summary>
		/// Static, so a single lock covers every ManagerService instance: a long batch such as a
		/// workspace build in one request blocks every other handler here until it finishes.
		/// </summary>
		private static readonly object _lock = new object();
		private SchemaDesignerUtilities _schemaDesignerUtilities;
		/// <summary>
		/// Filled on first read of UserConnection and kept for the lifetime of this service
		/// instance.
		/// </summary>
		private UserConnection _userConnection;
		private SysUserPropertyHelper _sysUserPropertyHelper;

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Resolved through UserConnection on each access, so the first use also triggers the
		/// session read.
		/// </summary>
		protected EntitySchemaManager EntitySchemaManager {
			get {
				return UserConnection.EntitySchemaManager;
			}
		}

		protected ClientUnitSchemaManager ClientUnitSchemaManager {
			get {
				return UserConnection.ClientUnitSchemaManager;
			}
		}

		/// <summary>
		/// Created on first use and then reused by the batch handler and
		/// GetSchemaColumnInformation; the setter lets another instance be put in its place.
		/// Post(UpdatePackageSchemaDataRequest) builds its own instance and does not use this one.
		/// </summary>
		internal SchemaDesignerUtilities SchemaDesignerUtilities {
			get {
				if (_schemaDesignerUtilities == null) {
					_schemaDesignerUtilities = new SchemaDesignerUtilities();
				}
				return _schemaDesignerUtilities;
			}
			set {
				_schemaDesignerUtilities = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Needs HttpContext.Current with a session. If the session has no "UserConnection" entry
		/// the cast yields null, null is stored, and the next read goes back to the session instead
		/// of staying cached.
		/// </summary>
		public virtual UserConnection UserConnection {
			get {
				if (_userConnection != null) {
					return _userConnection;
				}
				return _userConnection = (UserConnection)HttpContext.Current.Session["UserConnection"];
			}
		}

		/// <summary>
		/// Bound to whatever UserConnection returns at the moment of creation; later changes to the
		/// connection do not reach an existing helper.
		/// </summary>
		public virtual ISysUserPropertyHelper SysUserPropertyHelper {
			get {
				if (_sysUserPropertyHelper == null) {
					_sysUserPropertyHelper = new SysUserPropertyHelper(UserConnection);
				}
				return _sysUserPropertyHelper;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Writes error code, message, inner exception (formatted through its ToString) and stack
		/// trace as one Error entry.
		/// </summary>
		private void WriteErrorLog(Exception exception) {
			var errorText = string.Format("ManagerServiceLog - ErrorCode = {0}; Message = {1}; InnerException: {2}; " +
				"StackTrace = {3}", exception.ToErrorCode(), exception.Message, exception.InnerException,
				exception.StackTrace);
			_logger.Error(errorText);
		}

		/// <summary>
		/// Warnings are skipped and each real error is appended as one line ending in a newline. It
		/// is called only when HasErrors is true, so at least one line is written.
		/// </summary>
		private void WriteErrorLog(CompilerErrorCollection compilerErrorCollection) {
			var result = string.Empty;
			foreach (CompilerError compilerError in compilerErrorCollection) {
				if (compilerError.IsWarning) {
					continue;
				}
				result += string.Format("WizardConfigurationCompilationLog - ErrorNumber = {0}; ErrorText = {1}; " +
					"FileName: {2}; Line = {3}; Column = {4};\n", compilerError.ErrorNumber, compilerError.ErrorText,
					compilerError.FileName, compilerError.Line, compilerError.Column);
			}
			_logger.Error(result);
		}

		/// <summary>
		/// Throws through CheckArgumentNull when no manager has the given name. Returns the first
		/// item whose Id equals schemaId, or null when none matches or the item is not an
		/// ISchemaManagerItem; that null is passed on to SysUserPropertyHelper unchecked.
		/// </summary>
		private ISchemaManagerItem GetManagerItem(string managerName, Guid schemaId) {
			var manager = UserConnection.GetSchemaManager(managerName);
			ValidateUtilities.CheckArgumentNull(manager, "manager");
			var item = manager.GetItems(x => x.Id == schemaId).FirstOrDefault();
			return item as ISchemaManagerItem;
		}

		/// <summary>
		/// Common body of the two design-schema handlers: under the lock it calls the factory with
		/// the package UId first and the parent schema UId second, and turns any exception into a
		/// logged ErrorInfo with Success false.
		/// </summary>
		private SchemaResponse<TSchema> PostDesignSchema<TSchema>(BaseSchemaRequest<TSchema>
				designSchemaRequest, Func<Guid, Guid, TSchema> createSchema)
				where TSchema: BaseSchema {
			lock(_lock) {
				var schemaResponse = new SchemaResponse<TSchema> {
					Success = true
				};
				try {
					var packageUId = designSchemaRequest.PackageUId;
					// The request's UId is taken as the parent of the design schema to create.
					var parentSchemaUId = designSchemaRequest.UId;
					schemaResponse.Schema = createSchema(packageUId, parentSchemaUId);
				} catch (Exception exception) {
					schemaResponse.Success = false;
					schemaResponse.ErrorInfo = new ErrorInfo {
						ErrorCode = exception.ToErrorCode(),
						Message = exception.Message,
						StackTrace = exception.StackTrace
					};
					WriteErrorLog(exception);
					return schemaResponse;
				}
				return schemaResponse;
			}
		}

		/// <summary>
		/// Translates between a column path and a column meta path, and works only when exactly one
		/// of the two is given; when both or neither are set, both conditions fail and an empty
		/// response is returned.
		/// </summary>
		private GetSchemaColumnInformationResponse GetSchemaColumnInformation(
				GetSchemaColumnInformationRequest request) {
			var entitySchemaUId = request.EntitySchemaUId;
			var schemaColumnPath = request.SchemaColumnPath;
			var schemaColumnMetaPath = request.SchemaColumnMetaPath;
			var response = new GetSchemaColumnInformationResponse();
			// Path to meta path: the type and reference schema are then looked up from the derived
			// meta path, so they depend on that conversion succeeding.
			if (!string.IsNullOrEmpty(schemaColumnPath) && string.IsNullOrEmpty(schemaColumnMetaPath)) {
				response.ColumnMetaPath =
					SchemaDesignerUtilities.GetSchemaColumnMetaPathByPath(entitySchemaUId, schemaColumnPath);
				response.ColumnDataValueTypeUId =
					SchemaDesignerUtilities.GetSchemaColumnDataValueTypeByMetaPath(entitySchemaUId,
						response.ColumnMetaPath);
				response.ReferenceSchemaUId = SchemaDesignerUtilities.GetSchemaColumnReferenceSchemaUIdByMetaPath(
						entitySchemaUId, response.ColumnMetaPath);
			}
			// Meta path to path: the caption path is built from the derived path, while type and
			// reference schema use the meta path as given.
			if (!string.IsNullOrEmpty(schemaColumnMetaPath) && string.IsNullOrEmpty(schemaColumnPath)) {
				response.ColumnPath =
					SchemaDesignerUtilities.GetSchemaColumnPathByMetaPath(entitySchemaUId, schemaColumnMetaPath);
				response.ColumnCaptionPath =
					SchemaDesignerUtilities.GetSchemaColumnCaptionPathByPath(entitySchemaUId, response.ColumnPath);
				response.ColumnDataValueTypeUId =
					SchemaDesignerUtilities.GetSchemaColumnDataValueTypeByMetaPath(entitySchemaUId,
						schemaColumnMetaPath);
				response.ReferenceSchemaUId = SchemaDesignerUtilities.GetSchemaColumnReferenceSchemaUIdByMetaPath(
						entitySchemaUId, schemaColumnMetaPath);
			}
			return response;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Создает экземпляр объекта, обеспечивающего создание метасхем.
		/// </summary>
		protected virtual ICombinedSchemaGenerator CreateCombinedSchemaGenerator() {
			// Built on the application connection, not the user connection.
			return new ClientUnitUtilities(UserConnection.AppConnection);
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Resolved from the container on every call, so each build in the batch handler gets a
		/// fresh builder.
		/// </summary>
		internal virtual IAppConfigurationBuilder CreateAppConfigurationBuilder() {
			return CoreApiContainer.Resolve<IAppConfigurationBuilder>();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Runs a batch whose steps go in fixed order: package element locking, file content and DB
		/// structure saves, workspace build, client unit refresh, dependency source regeneration,
		/// configuration build, then read-only queries filling the response. An exception stops the
		/// remaining steps and returns Success false; steps already run are not undone.
		/// </summary>
		public SchemaDesignerResponse Post(SchemaDesignerRequest request) {
			lock(_lock) {
				var schemaDesignerResponse = new SchemaDesignerResponse {
					Success = true
				};
				try {
					if (request.LockPackageElements != null && request.LockPackageElements.IsNotEmpty()) {
						string lockedElementsInfo;
						Dictionary<string, string> packagesIdDev;
						// Both out values are discarded; only the side effect of locking is used
						// here.
						SchemaDesignerUtilities.LockPackageElements(request.LockPackageElements, out packagesIdDev,
							out lockedElementsInfo);
					}
					if (request.UpdateClienUnitSchemasFileContent != null
							&& request.UpdateClienUnitSchemasFileContent.IsNotEmpty()) {
						SchemaDesignerUtilities.UpdateClienUnitSchemasFileContent(request
							.UpdateClienUnitSchemasFileContent);
					}
					if (request.SaveSchemaDBStructure != null && request.SaveSchemaDBStructure.IsNotEmpty()) {
						SchemaDesignerUtilities.SaveSchemaDBStructure(request.SaveSchemaDBStructure);
					}
					if (request.BuildWorkspace) {
						var compilerErrorCollection = SchemaDesignerUtilities.BuildWorkspace();
						// A compile failure does not stop the batch: errors are logged, Success
						// becomes false and a localized message is set without ErrorCode or stack
						// trace, and later steps still run. An exception in a later step replaces
						// this ErrorInfo.
						if (compilerErrorCollection.HasErrors) {
							WriteErrorLog(compilerErrorCollection);
							schemaDesignerResponse.Success = false;
							schemaDesignerResponse.ErrorInfo = new ErrorInfo();
							schemaDesignerResponse.ErrorInfo.Message =
								(string)new LocalizableString("Norlelia.Nui.ServiceModel", "LocalizedStrings." + "CompilationError");
						}
					}
					// Refreshes the client unit schema manager of the application-wide system user
					// connection, not the session's one. If the "AppConnection" entry is missing
					// or of another type, the cast gives null and the resulting exception ends the
					// batch through the catch.
					if (request.RefreshClientUnitSchemaItems) {
						(HttpContext.Current.Application["AppConnection"] as AppConnection).SystemUserConnection
							.ClientUnitSchemaManager.RefreshItems();
					}
					// Runs only when both the request flag and the application setting are on;
					// false is passed to the generator.
					if (request.RegenerateIncludeDependencySources && UserConnection.AppConnection
							.UseIncludeDependenciesSource) {
						CreateCombinedSchemaGenerator()
							.RegenerateIncludeDependencySources(false);
					}
					// Configuration building happens only with static file content enabled; when
					// both flags are set, BuildChanged runs and BuildAll is skipped.
					if (GlobalAppSettings.UseStaticFileContent) {
						if (request.BuildChangedConfiguration) {
							CreateAppConfigurationBuilder()
								.BuildChanged();
						} else if (request.BuildAllConfiguration) {
							CreateAppConfigurationBuilder()
								.BuildAll();
						}
					}
					if (request.BuildPackageHierarchy) {
						var packageHierarchyData = SchemaDesignerUtilities.BuildPackageHierarchy();
						schemaDesignerResponse.PackageHierarchy = packageHierarchyData.PackageHierarchy;
						schemaDesignerResponse.PackageTopologicalOrder = packageHierarchyData.PackageTopologicalOrder;
					}
					if (request.GetDataValueTypeInfo) {
						schemaDesignerResponse.DataValueTypeInfo = SchemaDesignerUtilities.GetDataValueTypeInfo();
					}
					if (request.GetMaxEntitySchemaNameLength) {
						schemaDesignerResponse.MaxEntitySchemaNameLength = 
							SchemaDesignerUtilities.GetMaxEntitySchemaNameLength();
					}
					if (request.GetAvailablePackages) {
						schemaDesignerResponse.AvailablePackages = SchemaDesignerUtilities.GetAvailablePackages();
					}
					// The request value is passed on as the argument and is skipped when null or
					// empty.
					if (!request.GetSchemaHierarchy.IsNullOrEmpty()) {
						schemaDesignerResponse.SchemaHierarchy = 
							SchemaDesignerUtilities.GetSchemaHierarchy(request.GetSchemaHierarchy);
					}
					if (request.GetCurrentPackageUId) {
						schemaDesignerResponse.CurrentPackageUId = SchemaDesignerUtilities.ForceGetCurrentPackageUId();
					}
					if (request.GetColumnCaptionPathByMetaPath != null) {
						schemaDesignerResponse.ColumnCaptionPath = 
							SchemaDesignerUtilities.GetColumnCaptionPathByMetaPath(request.GetColumnCaptionPathByMetaPath);
					}
					if (request.GetColumnMetaPathByCaptionPath != null) {
						schemaDesignerResponse.ColumnMetaPath = 
							SchemaDesignerUtilities.GetColumnMetaPathByCaptionPath(request.GetColumnMetaPathByCaptionPath);
					}
					// The nested request goes through the private path or meta-path translation,
					// so its exactly-one-of-two rule applies here.
					if (request.GetSchemaColumnInformation != null) {
						schemaDesignerResponse.GetSchemaColumnInformationResponse =
							GetSchemaColumnInformation(request.GetSchemaColumnInformation);
					}
				} catch (Exception exception) {
					schemaDesignerResponse.Success = false;
					schemaDesignerResponse.ErrorInfo = new ErrorInfo();
					schemaDesignerResponse.ErrorInfo.ErrorCode = exception.ToErrorCode();
					schemaDesignerResponse.ErrorInfo.Message = exception.Message;
					schemaDesignerResponse.ErrorInfo.StackTrace = exception.StackTrace;
					WriteErrorLog(exception);
					return schemaDesignerResponse;
				}
				return schemaDesignerResponse;
			}
		}

		/// <summary>
		/// Saves through a new EntitySchemaDesigner per call; failures are logged and returned as
		/// ErrorInfo.
		/// </summary>
		public SchemaDesignerResponse Post(EntitySchema entitySchema) {
			lock(_lock) {
				var utility = new EntitySchemaDesigner(UserConnection);
				var schemaDesignerResponse = new SchemaDesignerResponse {
					Success = true
				};
				try {
					utility.Save(entitySchema);
					return schemaDesignerResponse;
				} catch (Exception exception) {
					schemaDesignerResponse.Success = false;
					schemaDesignerResponse.ErrorInfo = new ErrorInfo();
					schemaDesignerResponse.ErrorInfo.ErrorCode = exception.ToErrorCode();
					schemaDesignerResponse.ErrorInfo.Message = exception.Message;
					schemaDesignerResponse.ErrorInfo.StackTrace = exception.StackTrace;
					WriteErrorLog(exception);
					return schemaDesignerResponse;
				}
			}
		}

		/// <summary>
		/// Around the save it writes a before trace holding the schema fields, full body, name
		/// prefix and item count, and an after trace with the new count, both at Error level, so
		/// the two counts show whether the save added an item.
		/// </summary>
		public SchemaDesignerResponse Post(ClientUnitSchema clientUnitSchema) {
			lock(_lock) {
				var clientUnitSchemaDesigner = new ClientUnitSchemaDesigner(UserConnection);
				var schemaDesignerResponse = new SchemaDesignerResponse {
					Success = true
				};
				var beforeSaveLog = string.Empty;
				var afterSaveLog = string.Empty;
				// Built before the try block, so an exception while reading these values leaves
				// the handler instead of becoming an ErrorInfo response.
				beforeSaveLog += string.Format("ClientUnitSchemaSaveLogBefore - SchemaName = {0}; Body = {1}; ExtendParent = {2}; " +
					"PackageUId = {3}; ParentSchemaUId = {4}; RealUId = {5}; UId = {6}; SchemaType = {7}; SchemaNamePrefix = {8}; " +
					"CountAllItemsBeforeSave = {9};" + Environment.NewLine, clientUnitSchema.Name, clientUnitSchema.Body,
					clientUnitSchema.ExtendParent, clientUnitSchema.PackageUId, clientUnitSchema.ParentSchemaUId,
					clientUnitSchema.RealUId, clientUnitSchema.UId, clientUnitSchema.SchemaType,
					UserConnection.SchemaNamePrefix, UserConnection.ClientUnitSchemaManager.AllItems.Count);
				try {
					_logger.Error(beforeSaveLog);
					clientUnitSchemaDesigner.Save(clientUnitSchema);
					afterSaveLog += string.Format("ClientUnitSchemaSaveLogAfter - SchemaName = {0}; CountAllItemsAfterSave = {1};" +
						Environment.NewLine, clientUnitSchema.Name, UserConnection.ClientUnitSchemaManager.AllItems.Count);
					_logger.Error(afterSaveLog);
					return schemaDesignerResponse;
				} catch (Exception exception) {
					schemaDesignerResponse.Success = false;
					schemaDesignerResponse.ErrorInfo = new ErrorInfo();
					schemaDesignerResponse.ErrorInfo.ErrorCode = exception.ToErrorCode();
					schemaDesignerResponse.ErrorInfo.Message = exception.Message;
					schemaDesignerResponse.ErrorInfo.StackTrace = exception.StackTrace;
					WriteErrorLog(exception);
					return schemaDesignerResponse;
				}
			}
		}

		/// <summary>
		/// Removes the entity schema by UId; failures are returned in ErrorInfo but, unlike the
		/// save handlers, not logged.
		/// </summary>
		public SchemaDesignerResponse Post(RemoveEntitySchemaRequest entitySchemaRequest) {
			lock(_lock) {
				var schemaDesignerResponse = new SchemaDesignerResponse {
					Success = true
				};
				try {
					EntitySchemaManager.RemoveItemByUId(entitySchemaRequest.UId, UserConnection);
					return schemaDesignerResponse;
				} catch (Exception exception) {
					schemaDesignerResponse.Success = false;
					schemaDesignerResponse.ErrorInfo = new ErrorInfo();
					schemaDesignerResponse.ErrorInfo.ErrorCode = exception.ToErrorCode();
					schemaDesignerResponse.ErrorInfo.Message = exception.Message;
					schemaDesignerResponse.ErrorInfo.StackTrace = exception.StackTrace;
					return schemaDesignerResponse;
				}
			}
		}

		/// <summary>
		/// Same as the entity removal, against the client unit schema manager; failures are not
		/// logged.
		/// </summary>
		public SchemaDesignerResponse Post(RemoveClientUnitSchemaRequest clientUnitSchemaRequest) {
			lock(_lock) {
				var schemaDesignerResponse = new SchemaDesignerResponse {
					Success = true
				};
				try {
					ClientUnitSchemaManager.RemoveItemByUId(clientUnitSchemaRequest.UId, UserConnection);
					return schemaDesignerResponse;
				} catch (Exception exception) {
					schemaDesignerResponse.Success = false;
					schemaDesignerResponse.ErrorInfo = new ErrorInfo();
					schemaDesignerResponse.ErrorInfo.ErrorCode = exception.ToErrorCode();
					schemaDesignerResponse.ErrorInfo.Message = exception.Message;
					schemaDesignerResponse.ErrorInfo.StackTrace = exception.StackTrace;
					return schemaDesignerResponse;
				}
			}
		}

		/// <summary>
		/// Loads the schema instance by UId within the given package and wraps it in the response
		/// DTO. There is no try block, so a failed lookup throws out of the handler; when it
		/// returns, Success is true.
		/// </summary>
		public SchemaResponse<EntitySchema> Post(EntitySchemaRequest entitySchemaRequest) {
			lock(_lock) {
				var schemaResponse = new SchemaResponse<EntitySchema>();
				var uId = entitySchemaRequest.UId;
				var packageUId = entitySchemaRequest.PackageUId;
				var schema = EntitySchemaManager.FindInstanceFromMetaDataByPackageUId(uId, packageUId,UserConnection);
				schemaResponse.Schema = new EntitySchema(schema);
				schemaResponse.Success = true;
				return schemaResponse;
			}
		}

		/// <summary>
		/// Same as the entity schema load, with UserConnection passed to the DTO; exceptions are
		/// not caught.
		/// </summary>
		public SchemaResponse<ClientUnitSchema> Post(ClientUnitSchemaRequest clientUnitSchemaRequest) {
			lock(_lock) {
				var schemaResponse = new SchemaResponse<ClientUnitSchema>();
				var uId = clientUnitSchemaRequest.UId;
				var packageUId = clientUnitSchemaRequest.PackageUId;
				var schema = ClientUnitSchemaManager.FindInstanceFromMetaDataByPackageUId(uId, packageUId, UserConnection);
				schemaResponse.Schema = new ClientUnitSchema(schema, UserConnection);
				schemaResponse.Success = true;
				return schemaResponse;
			}
		}

		/// <summary>
		/// Uses a new SchemaDesignerUtilities rather than the cached property; failures are
		/// returned but not logged.
		/// </summary>
		public SchemaDesignerResponse Post(UpdatePackageSchemaDataRequest updatePackageSchemaDataRequest) {
			lock(_lock) {
				var schemaDesignerResponse = new SchemaDesignerResponse {
					Success = true
				};
				try {
					var schemaDesignerUtilities = new SchemaDesignerUtilities();
					schemaDesignerUtilities.UpdatePackageSchemaData(updatePackageSchemaDataRequest);
					return schemaDesignerResponse;
				} catch (Exception exception) {
					schemaDesignerResponse.Success = false;
					schemaDesignerResponse.ErrorInfo = new ErrorInfo();
					schemaDesignerResponse.ErrorInfo.ErrorCode = exception.ToErrorCode();
					schemaDesignerResponse.ErrorInfo.Message = exception.Message;
					schemaDesignerResponse.ErrorInfo.StackTrace = exception.StackTrace;
					return schemaDesignerResponse;
				}
			}
		}

		/// <summary>
		/// On failure Success stays at its default and ErrorInfo is filled, without logging; Name
		/// echoes the requested property name.
		/// </summary>
		public GetUserPropertyResponse Post(GetUserPropertyRequest userPropertyRequest) {
			lock(_lock) {
				var schemaResponse = new GetUserPropertyResponse();
				try	{
					var schemaManagerItem = GetManagerItem(userPropertyRequest.ManagerName, userPropertyRequest.SchemaId);
					schemaResponse.Value = SysUserPropertyHelper.GetProperty(schemaManagerItem,
						userPropertyRequest.PropertyName);
					schemaResponse.Name = userPropertyRequest.PropertyName;
					schemaResponse.Success = true;
					return schemaResponse;
				} catch (Exception exception) {
					schemaResponse.ErrorInfo = new ErrorInfo {
						ErrorCode = exception.ToErrorCode(),
						Message = exception.Message,
						StackTrace = exception.StackTrace
					};
					return schemaResponse;
				}
			}
		}

		/// <summary>
		/// Returns every property the helper holds for the item; failures are handled like the
		/// single-property read.
		/// </summary>
		public GetUserPropertiesResponse Post(GetUserPropertiesRequest userPropertyRequest) {
			lock(_lock) {
				var schemaResponse = new GetUserPropertiesResponse();
				try {
					var schemaManagerItem = GetManagerItem(userPropertyRequest.ManagerName, userPropertyRequest.SchemaId);
					schemaResponse.PropertyCollection = SysUserPropertyHelper.GetProperties(schemaManagerItem);
					schemaResponse.Success = true;
					return schemaResponse;
				} catch (Exception exception) {
					schemaResponse.ErrorInfo = new ErrorInfo {
						ErrorCode = exception.ToErrorCode(),
						Message = exception.Message,
						StackTrace = exception.StackTrace
					};
					return schemaResponse;
				}
			}
		}

		/// <summary>
		/// Writes one property value on the item found by manager name and schema Id; failures are
		/// returned without logging.
		/// </summary>
		public SetUserPropertyResponse Post(SetUserPropertyRequest userPropertyRequest) {
			lock(_lock) {
				var schemaResponse = new SetUserPropertyResponse();
				try {
					var schemaManagerItem = GetManagerItem(userPropertyRequest.ManagerName, userPropertyRequest.SchemaId);
					SysUserPropertyHelper.SetProperty(schemaManagerItem, userPropertyRequest.PropertyName,
						userPropertyRequest.PropertyValue);
					schemaResponse.Success = true;
					return schemaResponse;
				} catch (Exception exception) {
					schemaResponse.ErrorInfo = new ErrorInfo {
						ErrorCode = exception.ToErrorCode(),
						Message = exception.Message,
						StackTrace = exception.StackTrace
					};
					return schemaResponse;
				}
			}
		}

		/// <summary>
		/// Writes the whole property collection with true as the third argument, and answers with
		/// the single-property response type.
		/// </summary>
		public SetUserPropertyResponse Post(SetUserPropertiesRequest userPropertyRequest) {
			lock(_lock) {
				var schemaResponse = new SetUserPropertyResponse();
				try {
					var schemaManagerItem = GetManagerItem(userPropertyRequest.ManagerName, userPropertyRequest.SchemaId);
					SysUserPropertyHelper.SetProperties(schemaManagerItem, userPropertyRequest.PropertyCollection, true);
					schemaResponse.Success = true;
					return schemaResponse;
				} catch (Exception exception) {
					schemaResponse.ErrorInfo = new ErrorInfo {
						ErrorCode = exception.ToErrorCode(),
						Message = exception.Message,
						StackTrace = exception.StackTrace
					};
					return schemaResponse;
				}
			}
		}

		/// <summary>
		/// The factory reorders its arguments for CreateDesignSchema, which takes the parent schema
		/// UId before the package UId, and wraps the created Instance in the entity schema DTO.
		/// </summary>
		public SchemaResponse<EntitySchema> Post(DesignEntitySchemaRequest designSchemaRequest) {
			return PostDesignSchema(designSchemaRequest, (packageUId, parentSchemaUId) => new EntitySchema(
				EntitySchemaManager.CreateDesignSchema(UserConnection, parentSchemaUId, packageUId, true).Instance));
		}
		
		/// <summary>
		/// Same as the entity variant, with UserConnection also passed to the client unit schema
		/// DTO.
		/// </summary>
		public SchemaResponse<ClientUnitSchema> Post(DesignClientUnitSchemaRequest designSchemaRequest) {
			return PostDesignSchema(designSchemaRequest, (packageUId, parentSchemaUId) => new ClientUnitSchema(
				ClientUnitSchemaManager.CreateDesignSchema(UserConnection, parentSchemaUId, packageUId, true).Instance,
				UserConnection));
		}

		#endregion;
	}
	#endregion
}
