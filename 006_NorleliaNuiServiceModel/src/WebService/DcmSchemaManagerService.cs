/*
 * Serves the dcm designer through five Post overloads chosen by request type: load, save, remove,
 * enable or disable, and formula validation. Every overload except load runs under one static
 * lock, so those calls from all instances execute one at a time. Load, save, remove and enable
 * catch exceptions and report them through WriteErrorResponse, which sets Success to false and
 * logs. Formula validation returns an invalid result for an empty result type and otherwise lets
 * the designer's exceptions propagate.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using ServiceStack.ServiceHost;
	using ServiceStack.ServiceInterface;
	using System;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DcmProcess;
	using Norlelia.Core.Store;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;

	/// <summary>
	/// Represents a service for dcm schema designer operations.
	/// </summary>
	public class DcmSchemaManagerService : BaseProcessManagerService
	{
		/// <summary>
		/// Static, so the lock spans every instance of this service in the process.
		/// </summary>
		private static readonly object _syncObject = new object();

		protected virtual DcmSchemaManager DcmSchemaManager {
			get {
				// Taken from the connection at each access, not cached.
				return UserConnection.DcmSchemaManager;
			}
		}

		/// <summary>
		/// Gets dcm schema.
		/// </summary>
		/// <param name="request">Dcm schema request.</param>
		public SchemaResponse<ContractDcmSchema> Post(DcmSchemaRequest request) {
			Guid uId = request.UId;
			// Starts as a success; WriteErrorResponse in the catch turns it into a failure.
			var schemaResponse = new SchemaResponse<ContractDcmSchema> { Success = true };
			try {
				// Read from metadata by UId; an instance that is not a DcmSchema makes the cast
				// throw, which the catch reports.
				var schema = (DcmSchema)DcmSchemaManager.FindInstanceFromMetaData(uId);
				var dcmSchema = new ContractDcmSchema(schema) {
					MetaData = DcmSchemaManager.GetReadableSchemaMetaDataText(schema,
						UserConnection, true, true),
					Resources = GetSchemaResources(schema, true)
				};
				schemaResponse.Schema = dcmSchema;
				return schemaResponse;
			} catch (Exception e) {
				WriteErrorResponse(e, schemaResponse);
				return schemaResponse;
			}
		}

		/// <summary>
		/// Saves dcm schema.
		/// </summary>
		/// <param name="schema">Schema.</param>
		public DcmSchemaResponse Post(ContractDcmSchema schema) {
			lock (_syncObject) {
				// A new designer is built per call, inside the lock.
				var schemaDesigner = new DcmSchemaDesigner(UserConnection);
				var response = new DcmSchemaResponse { Success = true };
				try {
					// The designer receives the response and may add to it beyond the preset
					// success flag.
					schemaDesigner.Save(schema, response);
					return response;
				} catch (Exception exception) {
					WriteErrorResponse(exception, response);
					return response;
				}
			}
		}

		/// <summary>
		/// Removes dcm schema.
		/// </summary>
		/// <param name="schemaRequest">Dcm remove schema request.</param>
		public SchemaDesignerResponse Post(RemoveDcmSchemaRequest schemaRequest) {
			lock (_syncObject) {
				var removedResponse = new SchemaDesignerResponse { Success = true };
				try {
					// Removal uses the current user's connection; any failure is caught and
					// written into the response.
					DcmSchemaManager.RemoveItemByUId(schemaRequest.UId, UserConnection);
					return removedResponse;
				} catch (Exception exception) {
					WriteErrorResponse(exception, removedResponse);
					return removedResponse;
				}
			}
		}

		/// <summary>
		/// Sets new schema status Enabled or Disabled.
		/// </summary>
		/// <param name="request">Dcm enable schema request.</param>
		public SchemaDesignerResponse Post(SetEnabledDcmSchemaRequest request) {
			lock (_syncObject) {
				var schemaDesigner = new DcmSchemaDesigner(UserConnection);
				var response = new SchemaDesignerResponse { Success = true };
				try {
					// The whole request is passed on, so the designer reads the target schema and
					// the new state from it.
					schemaDesigner.SetEnabled(request);
					return response;
				} catch (Exception exception) {
					WriteErrorResponse(exception, response);
					return response;
				}
			}
		}

		/// <summary>
		/// Validates activity formula value by validation config.
		/// </summary>
		/// <param name="validationConfig">Data value type validation config.</param>
		public ProcessFormulaValidationInfo Post(ValidateDcmFormula validationConfig) {
			lock (_syncObject) {
				// The check runs before any designer is built; the exception is created only for
				// its message and is never thrown, so the caller gets IsValid false.
				if (validationConfig.ResultDataValueTypeUId.IsEmpty()) {
						return new ProcessFormulaValidationInfo {
							IsValid = false,
							ErrorMessage = new ArgumentEmptyException("ValidateDcmFormula.ResultDataValueTypeUId").Message
						};
				}
				var schemaDesigner = new DcmSchemaDesigner(UserConnection);
				// Exceptions from validation are not caught here and reach the caller.
				return schemaDesigner.ValidateFormulaValue(validationConfig);
			}
		}


	}
}
