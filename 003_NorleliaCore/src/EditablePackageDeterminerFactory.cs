/*
 * Chooses how editable packages are determined, from the file system or the database, depending on
 * whether the connection has file design mode enabled.
 */
namespace Norlelia.Core
{
	using Norlelia.Core.Packages;

	class EditablePackageDeterminerFactory : IEditablePackageDeterminerFactory
	{
		private readonly UserConnection _userConnection;

		public EditablePackageDeterminerFactory(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		public IEditablePackageDeterminer GetDeterminer() {
			// The mode is read on each call rather than cached in the factory.
			if (_userConnection.AppConnection.GetIsFileDesignModeEnabled()) {
				return new PackageFileSystemDeterminer(_userConnection);
			} else {
				return new PackageDBDeterminer(_userConnection);
			}
		}
	}
}
