using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Norlelia.Tests")]
