using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Norlelia.Tests")]
[assembly: InternalsVisibleTo("Norlelia.WebApp")]
