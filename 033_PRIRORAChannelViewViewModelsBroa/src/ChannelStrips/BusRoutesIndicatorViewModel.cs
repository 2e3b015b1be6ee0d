using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// The upper panel buttons' indicator of one bus type (UpperContextButtonsViewModel): the regulars of the buses of
    /// BusRegularity that the strip's path routes in to, as its "...RouteInRegulars" control shows them, lit in
    /// Colour while there is any (Any).
    /// </summary>
    public class BusRoutesIndicatorViewModel : IntListViewModel
    {
        public BusRoutesIndicatorViewModel(AssignerRegularity busRegularity, LedColourType colour)
        {
            BusRegularity = busRegularity;
            Colour = colour;
        }

        public AssignerRegularity BusRegularity { get; private set; }

        public LedColourType Colour { get; private set; }
    }
}
