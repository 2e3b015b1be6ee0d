using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Channel;
using PRIRORA.ViewModel.LayerManager;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// The InfoViewModel class implments the display logic for channel information including channel name, 
    /// LED color associated with an input path, an EYECONIX display, and whether or not the channel is currently
    /// assigned to a processor.
    /// </summary>
    public class InfoViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// InfoViewModel constructor initializes model.
        /// </summary>
        public InfoViewModel()
        {
            // Each child is assigned to its property and added as a child in the same call, so
            // every property is non-null once construction ends. PathEyeconix is added here but is
            // never given a name in LoadInScope below.
            AddChildren(PathName = new LabelDisplayViewModel(true),
                        PathColour = new ColourAssignerControlViewModel(),
                        PathEyeconix = new EyeconixViewModel(),
                        DspDeallocated = new LedSwitchAssignerControlViewModel());
        }
        
        /// <summary>
        /// PathName properties for the Channel View Info panel.
        /// </summary>
        public LabelDisplayViewModel PathName { get; private set; }

        /// <summary>
        /// On large channel strips, an EYECONIX display. Not used on small channel strips.
        /// </summary>
        public EyeconixViewModel PathEyeconix { get; private set; }

        /// <summary>
        /// On large channel strips, renders LED color associated with the Input, Output or Stereo Link path 
        /// which is assigned to the channel strip.
        /// </summary>
        public ColourAssignerControlViewModel PathColour { get; private set; }

        /// <summary>
        /// Display logic for the global LED that shows a channel is NOT associated with a processor.
        /// </summary>
        public LedSwitchAssignerControlViewModel DspDeallocated { get; private set; }

        /// <summary>
        /// Converts the InfoViewModel and its children to a format that the Assigner scope
        /// needs to use.
        /// </summary>
        /// <param name="assignerScope">The IAssignerScope to load the InfoViewModel into.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The using block disposes the extended scope when loading ends. Every name built
            // inside it is prefixed "InfoPanel.", as in "InfoPanel.PathName".
            using (var panelScope = assignerScope.Extend("InfoPanel."))
            {
                // Children that load themselves are loaded first, under the same "InfoPanel."
                // prefix as the named controls built next.
                LoadAllScopedChildren(panelScope);
                // The names in this map are what the surface and screens link to. Renaming one
                // breaks that link.
                panelScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {PathName, "PathName"},
                    {PathColour, "PathColour"},
                    {DspDeallocated, "DspDeallocated"}
                });
            }
        }
    }
}
