/*
 * Serves the campaign designer through two Post overloads, told apart by request type. The first
 * loads a campaign schema by UId and returns it with readable metadata and current-culture
 * resources. Exceptions from that load propagate to the caller rather than being written into the
 * response. The second saves a posted schema through CampaignEventFacade under a static lock and
 * reports any failure in the response.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using ServiceStack.ServiceHost;
	using ServiceStack.ServiceInterface;
	using System;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Campaign;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Core.Store;
	using Norlelia.Nui.ServiceModel.Extensions;

	/// <summary>
	/// Represents a service for campaign schema designer operations.
	/// </summary>
	public class CampaignSchemaManagerService : BaseProcessManagerService
	{
		/// <summary>
		/// Static, so saves from every instance and request in the process run one at a time.
		/// </summary>
		private static readonly object _syncObject = new object();

		protected virtual CampaignSchemaManager CampaignSchemaManager
		{
			get
			{
				// Looked up by name on the connection at each access, not cached.
				return (CampaignSchemaManager)UserConnection.GetSchemaManager("CampaignSchemaManager");
			}
		}

		/// <summary>
		/// Gets campaign schema.
		/// </summary>
		/// <param name="schemaRequest">Campaign schema request.</param>
		public SchemaResponse<ContractCampaignSchema> Post(CampaignSchemaRequest schemaRequest)
		{
			var response = new SchemaResponse<ContractCampaignSchema> ();
			// A direct cast, so an instance that is not a CampaignSchema throws
			// InvalidCastException.
			var schema = (CampaignSchema)CampaignSchemaManager.DesignItem(UserConnection, schemaRequest.UId).Instance;
			var campaignSchema = new ContractCampaignSchema(schema) {
				MetaData = CampaignSchemaManager.GetReadableSchemaMetaDataText(schema, UserConnection, true, true),
				Resources = GetSchemaResources(schema, true)
			};
			response.Schema = campaignSchema;
			response.Success = true;
			return response;
		}

		/// <summary>
		/// Saves campaign schema.
		/// </summary>
		/// <param name="schema">Schema.</param>
		public CampaignSchemaResponse Post(ContractCampaignSchema schema)
		{
			lock (_syncObject) {
				// Success starts true; the facade receives the response and may add to it.
				var response = new CampaignSchemaResponse {Success = true};
				try {
					CampaignEventFacade.Save(UserConnection, schema, response);
					return response;
				} catch (System.Exception exception) {
					// Builds the same error info as WriteErrorResponse does, then logs it.
					response.Success = false;
					response.ErrorInfo = new ErrorInfo {
						ErrorCode = exception.ToErrorCode(),
						Message = exception.Message,
						StackTrace = exception.StackTrace
					};
					WriteErrorLog(exception);
					return response;
				}				
			}
		}
	}
}
