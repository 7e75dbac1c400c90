namespace Norlelia.Core.Packages
{

	#region Class: PackageValidationOptions

	/// <summary>
	/// Represents class of package validator options.
	/// </summary>
	public class PackageValidationOptions
	{

		#region Fields: Private

		/// <summary>
		/// The three fields start as true, so a fresh options object validates schema data, SQL
		/// scripts and schemas unless a caller turns them off.
		/// </summary>
		private bool _validateSchemaData = true;
		private bool _validateSqlScripts = true;
		private bool _validateSchemas = true;
		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets value, that indicates whether schema data should be validated. 
		/// <see cref="PackageValidator.Validate"/> method only! 
		/// </summary>
		public bool ValidateSchemaData {
			// The three flags above apply only to PackageValidator.Validate, per their summaries.
			get {
				return _validateSchemaData;
			}
			set {
				_validateSchemaData = value;
			}
		}

		/// <summary>
		/// Gets or sets value, that indicates whether package SQL scripts should be validated.
		/// <see cref="PackageValidator.Validate"/> method only!
		/// </summary>
		public bool ValidateSqlScripts {
			get {
				return _validateSqlScripts;
			}
			set {
				_validateSqlScripts = value;
			}
		}

		/// <summary>
		/// Gets or sets value, that indicates whether schemes should be validated.
		/// <see cref="PackageValidator.Validate"/> method only!
		/// </summary>
		public bool ValidateSchemas {
			get {
				return _validateSchemas;
			}
			set {
				_validateSchemas = value;
			}
		}

		/// <summary>
		/// Gets or sets value, that indicates whether package hierarchy should be validated.
		/// </summary>
		public bool ValidateHierarchy { get; set; }

		/// <summary>
		/// Gets or sets value, that indicates whether installing packages that were deactivated by hand
		/// is an error.
		/// </summary>
		public bool ValidateManuallyDeactivatedPackages { get; set; }

		#endregion
	}

	#endregion
}
