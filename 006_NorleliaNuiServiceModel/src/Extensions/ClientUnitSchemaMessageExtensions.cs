/*
 * Converts message direction and mode between their lowercase string forms and the
 * MessageDirection and MessageMode enums, in both directions. The pairs are "subscribe"/"publish"
 * and "broadcast"/"ptp".
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System;
	using Norlelia.Core;

	public static class ClientUnitSchemaMessageExtensions
	{
		#region Methods: Public
		/// <summary>
		/// Matching is exact and case-sensitive, so "Subscribe", an empty string or null falls to
		/// the default branch and throws ArgumentOutOfRangeException naming the parameter.
		/// </summary>
		public static MessageDirection StringToMessageDirection(string direction) {
			switch (direction) {
				case "subscribe":
				return MessageDirection.Subscribe;
				case "publish":
				return MessageDirection.Publish;
				default:
				throw new ArgumentOutOfRangeException("direction");
			}
		}

		/// <summary>
		/// Accepts only the two lowercase names. Any other spelling throws.
		/// </summary>
		public static MessageMode StringToMessageMode(string mode) {
			switch (mode) {
				case "broadcast":
				return MessageMode.Broadcast;
				case "ptp":
				// MessageMode has no PTP: its point-to-point mode is PointToPoint.
				return MessageMode.PointToPoint;
				default:
				throw new ArgumentOutOfRangeException("mode");
			}
		}

		public static string MessageDirectionToString(MessageDirection direction) {
			switch (direction) {
				case MessageDirection.Subscribe:
					return "subscribe";
				case MessageDirection.Publish:
					return "publish";
				default:
					throw new ArgumentOutOfRangeException("direction");
				}
		}

		/// <summary>
		/// Inverse of StringToMessageMode, so "ptp" round-trips back to "ptp". An enum value
		/// outside the two named members throws.
		/// </summary>
		public static string MessageModeToString(MessageMode mode) {
			switch (mode) {
				case MessageMode.Broadcast:
					return "broadcast";
				case MessageMode.PointToPoint:
					return "ptp";
				default:
					throw new ArgumentOutOfRangeException("mode");
			}
		}
		#endregion
	}
}
