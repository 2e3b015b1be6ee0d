using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    /// <summary>The route point selection group of a strip's input and output routes.</summary>
    public class InputOutputRoutePointSelectionsViewModel : ContainerViewModel
    {
    }

    /// <summary>The route point selection group of a strip's insert routes.</summary>
    public class InsertRoutePointSelectionsViewModel : ContainerViewModel
    {
    }
}
