using System.Runtime.CompilerServices;

// The tests read the version table's rows through its internal row specifiers.
[assembly: InternalsVisibleTo("UIFramework.Assigner.Tests")]
