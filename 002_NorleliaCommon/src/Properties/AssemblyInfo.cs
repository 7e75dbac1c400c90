using System.Runtime.CompilerServices;

// Core creates the resource finder of its schema resource managers; the tests reach the internal classes.
[assembly: InternalsVisibleTo("Norlelia.Core")]
[assembly: InternalsVisibleTo("Norlelia.Tests")]
