/*
 * Supplies fixed schema identifiers and schema names as static properties. Each Guid getter parses
 * its literal into a new value on every call. Each identifier is paired with a name string, such
 * as SysAdminUnitSchemaUId with "SysAdminUnit".
 */
using System;

namespace Norlelia.Core.Configuration {
	internal static class Constants {
		public static Guid BasePackageId {
			get { return new Guid("{66E9E705-64B4-4DDA-925E-D1E05A389EB6}"); }
		}

		public static Guid SysBaseEntitySchemaUId {
			get {
				return new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}");
			}
		}

		/// <summary>
		/// Expression-bodied, so the same literal string is returned on every access.
		/// </summary>
		public static string SysBaseEntitySchemaName => "SysBaseEntity";

		public static Guid SysEntitySchemaOperationRightSchemaUId {
			get {
				return new Guid("{F028C2C5-FACC-4109-8CFA-75B2B6620527}");
			}
		}

		public static string SysEntitySchemaOperationRightSchemaName => "SysEntitySchemaOperationRight";

		public static Guid SysExtServiceOperationRightSchemaUId {
			get {
				return new Guid("{1EECC3F6-0C95-4E15-A18F-7C1400D7BC51}");
			}
		}

		public static string SysExtServiceOperationRightSchemaName => "SysExtServiceOperationRight";

		public static Guid SysAdminUnitSchemaUId {
			get {
				return new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}");
			}
		}

		public static string SysAdminUnitSchemaName => "SysAdminUnit";
		
	}
}
