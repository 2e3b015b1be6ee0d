/*
 * Holds a fixed bank of strips and a side bar as children of a container. The constructor creates
 * StripCount (16) strips numbered 1 to 16, each given the same meter flag and channel view, then
 * adds the side bar after them.
 */
using System.Linq;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class StripsViewModel : ContainerViewModel
    {
        #region Immutable

        private readonly List<StripViewModel> _strips;
        private readonly StripsSideBarViewModel _sideBar;

        #endregion

        #region Construction

        public StripsViewModel(bool hasMeters, int channelView)
        {
            AddChildren(_strips = new List<StripViewModel>(Enumerable.Range(1, StripCount).Select(stripNumber => new StripViewModel(stripNumber, hasMeters, channelView))));

            AddChildren(_sideBar = new StripsSideBarViewModel());
        }

        #endregion

        #region Properties

        public List<StripViewModel> Strips
        {
            get { return _strips; }
        }

        public StripsSideBarViewModel SideBar
        {
            get { return _sideBar; }
        }

        /// <summary>
        /// This value also sets how many strips the constructor creates, so changing it changes the
        /// numbering range 1 to N.
        /// </summary>
        public static int StripCount
        {
            get { return 16; }
        }
        #endregion
    }
}
