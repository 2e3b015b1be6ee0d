/*
 * Groups the controls for one screen query entry: query and hold switches, a path name, colour and
 * display number, a deallocation switch, and an image from the Eyeconix directory in the monitor
 * screens category. The constructor stores an instance prefix and an index. Load then opens a
 * scope keyed by that index and named under the prefix plus "ScreenQueryControls.". It loads the
 * scoped children into that scope and builds every control under its message name.
 */
using static PRIRORA.GUIUtils.Images.BitmapImageCache;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.TalbeVik;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ScreenQuery
{
    public class ScreenQueryControlViewModel : ContainerViewModel
    {
        private readonly string m_prefix;
        private readonly int m_index;

        /// <summary>
        /// instPrefix is joined directly to "ScreenQueryControls.", so any separator must already
        /// be part of it; for example, "A." gives "A.ScreenQueryControls.".
        /// </summary>
        public ScreenQueryControlViewModel(string instPrefix, int index)
        {
            m_prefix = instPrefix;
            m_index = index;

            AddChildren(Query = new LedSwitchAssignerControlViewModel(),
                        QueryHold = new LedSwitchAssignerControlViewModel(),
                        EyeconixUri = new ImageDisplayViewModel(SystemFilePaths.EyeconixDir, ImageCategory.MonitorScreens.ToString()),
                        PathName = new LabelDisplayViewModel(),
                        PathColour = new LedAssignerControlViewModel(),
                        DspDeallocated = new LedSwitchAssignerControlViewModel(),
                        PathDisplayNumberString = new LabelDisplayViewModel());
        }

        public LedSwitchAssignerControlViewModel Query { get; private set; }
        public LedSwitchAssignerControlViewModel QueryHold { get; private set; }

        public ImageDisplayViewModel EyeconixUri { get; private set; }
        public LabelDisplayViewModel PathName { get; private set; }
        public LabelDisplayViewModel PathDisplayNumberString { get; private set; }
        public LedAssignerControlViewModel PathColour { get; private set; }
        public LedSwitchAssignerControlViewModel DspDeallocated { get; private set; }


        public override void Load()
        {
            base.Load();

            // MultipleIndicies with Regular fixed at 0, so entries sharing a prefix differ only by
            // m_index. The scope is disposed when the block ends.
            using (AssignerScope scope = new AssignerScope()
            {
                Regularity = AssignerRegularity.MultipleIndicies,
                Regular = 0,
                Index = m_index,
                NamePrefix = m_prefix + "ScreenQueryControls."
            })
            {
                // Scoped children are loaded before this object's own controls are built, and both
                // use the same scope.
                LoadAllScopedChildren(scope);

                // Several message names differ from the property names: PathName maps to Name,
                // PathColour to Colour, PathDisplayNumberString to RegularNo and EyeconixUri to
                // Eyeconix.
                scope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                                            {
                                                { Query, "Query" },
                                                { QueryHold, "QueryHold" },
                                                { PathName, "Name" },
                                                { PathColour, "Colour" },
                                                { PathDisplayNumberString, "RegularNo" },
                                                { EyeconixUri, "Eyeconix" },
                                                { DspDeallocated, "DspDeallocated" }
                                               });
            }
        }
    }
}
