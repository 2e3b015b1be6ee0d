using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// The temporary layer visibility switches: whether hidden layers are shown for now, on the tiles and on the
    /// screens. Initialise makes the two switches with their starting states.
    /// </summary>
    public class TemporaryLayerVisibilityManager
    {
        public ToggleSwitchFunction ShowOnTiles { get; private set; }
        public ToggleSwitchFunction ShowOnScreens { get; private set; }

        public void Initialise(bool showOnTiles, bool showOnScreens)
        {
            ShowOnTiles = new ToggleSwitchFunction("TemporaryLayerVisibility.Tiles", AssignerRegularity.Global, 0, 0, initialState: showOnTiles);
            ShowOnScreens = new ToggleSwitchFunction("TemporaryLayerVisibility.Screens", AssignerRegularity.Global, 0, 0, initialState: showOnScreens);
        }
    }
}
