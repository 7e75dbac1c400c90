using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Norlelia.Core.ServiceModelContract")]
[assembly: InternalsVisibleTo("Norlelia.Tests")]
[assembly: InternalsVisibleTo("Norlelia.Nui.ServiceModel")]
[assembly: InternalsVisibleTo("Norlelia.UI.WebControls")]
[assembly: InternalsVisibleTo("Norlelia.WebApp")]
