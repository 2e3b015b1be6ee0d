using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// A mix-minus configuration, or MixMinus
    /// (in British English minus-minus, sometimes called IFB, for "interruptible foldback"; cue, solo or P-OUT on a mixing console)
    /// is a method commonly used in telephone, radio and television broadcast studios, as well as in stage sound systems,
    /// to feed different mixes of audio to different people.
    /// It allows a different mix to be sent to each person on the call, production, or performance.
    /// Each person gets a mix of all the inputs except their own - hence, "mix minus one".
    /// For example, the performer,
    /// the show's director, the broadcast of the host, a telephone guest, and a performance of music are on the audio path.
    /// The performer absolutely cannot receive the broadcast of themselves or the telephone guest; otherwise,
    /// that person's voice or instrument would be repeated in their headphones, creating an unacceptable sounding echo.
    /// In a mix-minus configuration, each of these people would hear only a subset of the whole,
    /// none of them hearing their own voice in their own headphones,
    /// and all of them hearing the music and audio from everyone else.
    /// <see ref="http://en.wikipedia.org/wiki/Mix-minus" />
    /// MixMinusPanelViewModel adds a single control for the parental area, which allows associated
    /// channel strips to support the selection of a specific mixminus bus selection when in a NonFollow panel.
    /// </summary>
    public class MixMinusPanelViewModel : ContextAreaSelectableBusPanel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Mirrors MasterPanelViewModel but creates MixMinusBusDisplayViewModel instances, so each
        /// bus also exposes RoutesSubtractively.
        /// </summary>
        public MixMinusPanelViewModel()
        {
            // The key "MixMinusSelected" names Selected for the base class. It differs from the
            // master panel's key, so the two selections do not collide.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                {"MixMinusSelected", Selected = new LedSwitchAssignerControlViewModel()}
            };

            // fixed buses with extended control addition
            AddChildren(Busses = new List<BusDisplayViewModel>
                (from index in Enumerable.Range(1, 8) select new MixMinusBusDisplayViewModel(index)));
        }

        /// <summary>
        /// This method loads / builds muliple AssignerMaps, used by displays to determine the name of a control, 
        /// so they can connect this control to the correct wire broadcast via Network Shared Memory (NSM).
        /// </summary>
        /// <param name="assignerScope">This parameter specifies which ScreenArea(s) the strip appears on.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The same load order as the master panel, under the "MixMinusPanel." prefix. The
            // buses are stored as BusDisplayViewModel, so their override of LoadInScope still runs
            // when the children are loaded.
            var panelScope = assignerScope.Extend("MixMinusPanel.");
            panelScope.BuildAssignerControl(PanelName, "PanelName");
            LoadAllScopedChildren(panelScope);
        }
    }
}
