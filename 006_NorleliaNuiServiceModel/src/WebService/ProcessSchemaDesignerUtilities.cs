namespace Norlelia.Nui.ServiceModel.WebService
{
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;

}
