namespace Norlelia.Core.ServiceModelContract.Designers {
	using System;
	using System.Collections.Generic;
	/// <summary>
	/// Defines a data contract with which the UI layer sends a request to the service
	/// that returns the schema.
	/// </summary>
	public interface IGetSchemaRequestDto {
		/// <summary>
		/// Identifies the schema to return; the other members only shape how it is returned.
		/// </summary>
		Guid SchemaUId { get; set; }

		List<string> Cultures { get; set; }

		bool DisableActualizeDesignResource { get; set; }

		Guid CurrentEditingPackageUId { get; set; }
	}
}
