/*
 * Class-level attribute that declares an event of the class itself. AllowMultiple lets one class
 * declare several events, and Inherited = false keeps them off subclasses.
 */
namespace Norlelia.Core
{

	#region Class: DesignModeEventAttribute

	/// <summary>
	/// Поле метаинформации, описывающее собственное событие.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class DesignModeEventAttribute: DesignModeItemAttribute
	{
		public DesignModeEventAttribute() {
		}

		public DesignModeEventAttribute(string name) : base(name) {
		}
	}

	#endregion

}
