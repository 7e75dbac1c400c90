/*
 * Process element metadata that also holds an entity schema UId and can synchronize its
 * parameters.
 */
namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	public interface IParametrizedProcessSchemaElement : IProcessElementMetaInfo, IProcessParametersMetaInfo, IMetaItem
	{
		Guid EntitySchemaUId { get; set; }

		void SynchronizeParameters();
	}
}
