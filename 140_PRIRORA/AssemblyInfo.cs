using System.Runtime.CompilerServices;

// The tests hand the routes query service's answers to the view models through the service client's callback, as the
// service does.
[assembly: InternalsVisibleTo("Routing.ViewModels.Tests")]
