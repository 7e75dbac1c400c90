/*
 * Converts client unit schema collections to and from plain forms. Parameters are rebuilt from
 * metadata strings, or written back to them, through the user connection's design-mode resolver.
 * Messages are rebuilt from nested string dictionaries keyed by message name, or flattened into
 * them.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Process;

	public static class CoreClientUnitSchemaMessageCollection
	{
		/// <summary>
		/// Clears the collection first, so afterwards it holds one parameter per key, in the list's
		/// order. Each key is parsed by its own reader, which is disposed once the parameter has
		/// read its metadata.
		/// </summary>
		public static void LoadFromMetaDataList(this ClientUnitSchemaParameterCollection source,
				UserConnection userConnection, List<string> parameters) {
			source.Clear();
			foreach (string metaDataKey in parameters) {
				var clientUnitSchemaParameter = new ClientUnitSchemaParameter();
				var resolver = userConnection.AppConnection.DesignModeClassResolver;
				using (var parameterReader = new ProcessSchemaDesignDataReader(metaDataKey, resolver)) {
					parameterReader.Read();
					clientUnitSchemaParameter.ReadMetaData(parameterReader);
				}
				source.Add(clientUnitSchemaParameter);
			}
		}
		/// <summary>
		/// Every message gets new ids, with UId and RealUId equal. Entries whose inner dictionary
		/// is null are skipped. An inner dictionary lacking "mode" or "directionType" makes the
		/// indexer throw KeyNotFoundException.
		/// </summary>
		public static void LoadFromDictionary(this ClientUnitSchemaMessageCollection source, Dictionary<string, Dictionary<string, string>> dictionary) {
			source.Clear();
			foreach (var item in dictionary) {
				var messageData = item.Value;
				if (messageData == null) {
					continue;
				}
				var uId = Guid.NewGuid();
				source.Add(new ClientUnitSchemaMessage {
					Id = Guid.NewGuid(),
					UId = uId,
					RealUId = uId,
					Name = item.Key,
					Mode = ClientUnitSchemaMessageExtensions.StringToMessageMode(messageData["mode"]),
					Direction = ClientUnitSchemaMessageExtensions.StringToMessageDirection(messageData["directionType"])
				});
			}
		}

		public static Dictionary<string, Dictionary<string, string>> ToDictionary(this ClientUnitSchemaMessageCollection source) {
			var result = new Dictionary<string, Dictionary<string, string>>();
			foreach (var clientUnitSchemaMessage in source) {
				string messageName = clientUnitSchemaMessage.Name;
				string messageModeStr = ClientUnitSchemaMessageExtensions.MessageModeToString(clientUnitSchemaMessage.Mode);
				string messageDirectionStr = ClientUnitSchemaMessageExtensions.MessageDirectionToString(clientUnitSchemaMessage.Direction);
				// When two messages share a name, only the first is kept and later ones are
				// dropped.
				if (!result.ContainsKey(messageName)) {
					result.Add(messageName, new Dictionary<string, string> {
						{ "Mode", messageModeStr },
						{ "DirectionType", messageDirectionStr }
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Each parameter becomes one readable metadata string, in collection order.
		/// </summary>
		public static List<string> ToList(this ClientUnitSchemaParameterCollection source, UserConnection userConnection) {
			var result = new List<string>();
			foreach (ClientUnitSchemaParameter parameter in source) {
				result.Add(MetaUtilities.GetReadableMetaItemMetaData(userConnection, parameter, true));
			}
			return result;
		}
	}
}
