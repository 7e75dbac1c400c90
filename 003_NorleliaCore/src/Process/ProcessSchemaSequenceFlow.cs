namespace Norlelia.Core.Process
{
}
