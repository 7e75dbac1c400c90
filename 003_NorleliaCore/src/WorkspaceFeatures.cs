/*
 * Routes static workspace feature checks through one shared instance, whose AppConnection must be
 * assigned before HasFeature is called.
 */
namespace Norlelia.Core
{
	public class WorkspaceFeatures
	{
		internal static WorkspaceFeatures Instance
		{
			get
			{
				return _instance;
			}
		}

		internal AppConnection AppConnection
		{
			private get;
			set;
		}

		private WorkspaceFeatures()
		{
		}

		/// <summary>
		/// Reads AppConnection on the shared instance without a null check, so calling this before
		/// assignment throws.
		/// </summary>
		public static bool HasFeature(string feature)
		{
			return Instance.AppConnection.HasWorkspaceFeature(feature);
		}

		private static readonly WorkspaceFeatures _instance = new WorkspaceFeatures();
	}
}
