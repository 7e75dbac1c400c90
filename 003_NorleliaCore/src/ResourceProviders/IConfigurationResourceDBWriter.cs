/*
 * Contract for writing a collection of localizable values to the database for one culture, one
 * base schema and one package.
 */
namespace Norlelia.Core.ResourceProviders
{
	using System;
	using System.Globalization;
	using Norlelia.Common;

	internal interface IConfigurationResourceDBWriter
	{
		void WriteResources(LocalizableValueCollection resources, CultureInfo culture, Guid baseSchemaId,
				Guid packageId);
	}
}
