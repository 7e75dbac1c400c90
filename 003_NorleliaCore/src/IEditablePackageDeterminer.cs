/*
 * A factory interface hands out a determiner, and the determiner answers whether a given package
 * is editable.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;
	using Norlelia.Core.Packages;

	internal interface IEditablePackageDeterminer
	{

		#region Methods: Public

		bool GetIsPackageEditable(Package package);

		#endregion

	}

	internal interface IEditablePackageDeterminerFactory
	{

		#region Methods: Public

		IEditablePackageDeterminer GetDeterminer();

		#endregion

	}
}
