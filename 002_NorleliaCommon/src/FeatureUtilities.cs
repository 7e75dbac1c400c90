using System;

namespace Norlelia.Common
{
	/// <summary>
	/// Статический класс утилит для работы с фичами системы.
	/// </summary>
	public static class FeatureUtilities
	{
		/// <summary>
		/// Always builds a new Version 7.7 on each call; the string is parsed every time.
		/// </summary>
		public static Version GetVersionWithRequiredPrefix() => new Version("7.7");
	}
}
