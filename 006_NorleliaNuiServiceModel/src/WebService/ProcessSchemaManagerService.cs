/*
 * Service endpoints for the process designer: loading a process schema as a contract, saving,
 * removing, reading run statistics, validating formulas and fetching user-task lazy properties.
 * Every endpoint except schema loading holds one static lock shared by all instances, so those
 * calls run one at a time across requests. Saving, removing, statistics and lazy properties catch
 * exceptions, copy code, message and stack trace into ErrorInfo, and log them. Schema loading and
 * formula validation let exceptions escape.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;
	using ServiceStack.ServiceHost;

	/// <summary>
	/// Provides interface for services, that uses process schema manager.
	/// </summary>
	public class ProcessSchemaManagerService : BaseProcessManagerService
	{
		#region Fields: Private

		/// <summary>
		/// Static, so the lock spans every instance of this service and every request.
		/// </summary>
		private static readonly object _syncObject = new object();

		#endregion

		#region Properties: Protected

		protected virtual ProcessSchemaManager ProcessSchemaManager {
			get {
				return UserConnection.ProcessSchemaManager;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// An empty log id returns an empty dictionary without calling the schema manager.
		/// </summary>
		protected virtual Dictionary<Guid, int> GetStatisticInfo(Guid sysProcessLogId) {
			var statisticInfo = new Dictionary<Guid, int>();
			if (sysProcessLogId.IsNotEmpty()) {
				statisticInfo = ProcessSchemaManager.GetProcessStatisticInfo(sysProcessLogId, UserConnection);
			}
			return statisticInfo;
		}

		#endregion

		#region Methods: Public

		/// <exclude/>
		public SchemaResponse<ContractProcessSchema> Post(ProcessSchemaRequest request) {
			var schemaResponse = new SchemaResponse<ContractProcessSchema>();
			Guid processSchemaUId = request.UId;
			var managerItem = ProcessSchemaManager.DesignItem(UserConnection, processSchemaUId);
			var processSchema = managerItem.Instance as ProcessSchema;
			// Schemas not yet in SVG form, and all embedded ones, are converted; polyline points
			// are converted only for non-embedded schemas. The flag is set afterwards, so the
			// design copy is then treated as SVG.
			if (!processSchema.IsCreatedInSvg || processSchema.IsEmbedded) {
				ProcessSchemaManager.ConvertProcessSchema(processSchema);
				if (!processSchema.IsEmbedded) {
					ProcessSchemaManager.ConvertPolylinePointPositions(processSchema);
				}
			}
			processSchema.IsCreatedInSvg = true;
			processSchema.ActualizeFormatData(request.ConvertLocalizableStringToParameter);
			var contractProcessSchema = new ContractProcessSchema(processSchema);
			schemaResponse.Schema = contractProcessSchema;
			// Lazy properties are initialized before the contract copies their list from the
			// schema.
			processSchema.InitializeLazyProperties();
			contractProcessSchema.SetLazyPropertiesList(processSchema);
			contractProcessSchema.MetaData = ProcessSchemaManager.GetReadableSchemaMetaDataText(
				processSchema, UserConnection, true, true);
			contractProcessSchema.Resources = GetSchemaResources(processSchema, true);
			schemaResponse.Success = true;
			return schemaResponse;
		}

		/// <exclude/>
		public ProcessSchemaResponse Post(ContractProcessSchema processSchema) {
			// Success starts true and becomes false only in the catch, so a save that returns
			// without throwing reports success.
			lock (_syncObject) {
				var schemaDesigner = new ProcessSchemaDesigner(UserConnection);
				var response = new ProcessSchemaResponse {Success = true};
				try {
					schemaDesigner.Save(processSchema, response);
					return response;
				} catch (Exception e) {
					response.Success = false;
					response.ErrorInfo = new ErrorInfo {
						ErrorCode = e.ToErrorCode(),
						Message = e.Message,
						StackTrace = e.StackTrace
					};
					WriteErrorLog(e);
					return response;
				}
			}
		}

		/// <exclude/>
		public SchemaDesignerResponse Post(RemoveProcessSchemaRequest request) {
			lock (_syncObject) {
				var response = new SchemaDesignerResponse {Success = true};
				try {
					ProcessSchemaManager.RemoveItemByUId(request.UId, UserConnection);
					return response;
				} catch (Exception e) {
					response.Success = false;
					response.ErrorInfo = new ErrorInfo {
						ErrorCode = e.ToErrorCode(),
						Message = e.Message,
						StackTrace = e.StackTrace
					};
					WriteErrorLog(e);
					return response;
				}
			}
		}

		/// <exclude/>
		public ProcessStatisticInfoResponse Post(ProcessStatisticInfoRequest request) {
			lock (_syncObject) {
				var response = new ProcessStatisticInfoResponse();
				try {
					// Success is set only after the statistics load; the catch path leaves it at
					// its default.
					response.StatisticInfo = GetStatisticInfo(request.SysProcessLogId);
					response.Success = true;
					return response;
				} catch (Exception e) {
					response.ErrorInfo = new ErrorInfo {
						ErrorCode = e.ToErrorCode(),
						Message = e.Message,
						StackTrace = e.StackTrace
					};
					WriteErrorLog(e);
					return response;
				}
			}
		}

		/// <exclude/>
		public ProcessFormulaValidationInfo Post(ValidateProcessFormula validationConfig) {
			lock (_syncObject) {
				// An empty result type returns an invalid result carrying the exception's message;
				// the exception is built only for that message and is never thrown.
				if (validationConfig.ResultDataValueTypeUId.IsEmpty()) {
					var error = new ArgumentEmptyException("ValidateProcessFormula.ResultDataValueTypeUId");
					return new ProcessFormulaValidationInfo {
						IsValid = false,
						ErrorMessage = error.Message
					};
				}
				var schemaDesigner = new ProcessSchemaDesigner(UserConnection);
				return schemaDesigner.ValidateFormulaValue(validationConfig);
			}
		}

		/// <exclude/>
		public GetLazyPropertiesResponse Post(GetLazyPropertiesRequest request) {
			lock (_syncObject) {
				var response = new GetLazyPropertiesResponse();
				try {
					response.LazyProperties = GetUserTaskLazyPropertiesValues(request.UserTaskUId,
						request.ProcessSchemaUId);
					response.Success = true;
					return response;
				} catch (Exception e) {
					response.Success = false;
					response.ErrorInfo = new ErrorInfo {
						ErrorCode = e.ToErrorCode(),
						Message = e.Message,
						StackTrace = e.StackTrace
					};
					WriteErrorLog(e);
					return response;
				}
			}
		}

		#endregion
	}
}
