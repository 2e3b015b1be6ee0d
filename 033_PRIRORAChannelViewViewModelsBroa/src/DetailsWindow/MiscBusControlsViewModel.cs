/*
 * Groups the miscellaneous bus switches, the mute state, the solo feed selector and the path
 * processing elements in one container. All of these children are created once, in the
 * constructor. Load opens a shared scope with regular 1, index 0 and the prefix "Misc.". It first
 * loads the scoped children, then binds six named controls. Whenever the config lock LED changes,
 * its state is passed to the processing elements as both the bay lock and the edit lock.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class MiscBusControlsViewModel : ContainerViewModel
    {
        private PathProcessingElementsViewModel processElements;
        private LedSwitchAssignerControlViewModel configLock;
        private LedSwitchAssignerControlViewModel followPan;
        private LedSwitchAssignerControlViewModel followMute;
        private MuteStateViewModel muteOn;
        private LedSwitchAssignerControlViewModel autoMixMinusChanRemove;
        private LedSwitchAssignerControlViewModel useAltFolddown;
        private EnumValueNameAssignerControlViewModel miscSoloFeed;

        public MiscBusControlsViewModel()
        {
            // MiscSoloFeed is created as the generic subtype but exposed through the base
            // EnumValueNameAssignerControlViewModel type.
            AddChildren(MuteOn = new MuteStateViewModel(""), ConfigLock = new LedSwitchAssignerControlViewModel(), ProcessElements = new PathProcessingElementsViewModel(),
                FollowPan = new LedSwitchAssignerControlViewModel(), FollowMute = new LedSwitchAssignerControlViewModel(), AutoMixMinusChanRemove = new LedSwitchAssignerControlViewModel(),
                UseAltFolddown = new LedSwitchAssignerControlViewModel(), MiscSoloFeed = new GenericEnumValueNameAssignerControlViewModel());

            // Subscribed only after ConfigLock and ProcessElements exist, because the handler uses
            // both.
            ConfigLock.BoolLedStateChanged += new EventHandler(OnConfigLockStateChanged);
        }

        public PathProcessingElementsViewModel ProcessElements
        {
            get
            {
                return processElements;
            }
            private set { processElements = value; }
        }

        public LedSwitchAssignerControlViewModel ConfigLock
        {
            get
            {
                return configLock;
            }
            private set { configLock = value; }
        }

        public LedSwitchAssignerControlViewModel FollowPan
        {
            get
            {
                return followPan;
            }
            private set { followPan = value; }
        }

        public LedSwitchAssignerControlViewModel FollowMute
        {
            get
            {
                return followMute;
            }
            private set { followMute = value; }
        }

        public MuteStateViewModel MuteOn
        {
            get
            {
                return muteOn;
            }
            private set { muteOn = value; }
        }

        public LedSwitchAssignerControlViewModel AutoMixMinusChanRemove
        {
            get
            {
                return autoMixMinusChanRemove;
            }
            private set { autoMixMinusChanRemove = value; }
        }

        public LedSwitchAssignerControlViewModel UseAltFolddown
        {
            get
            {
                return useAltFolddown;
            }
            private set { useAltFolddown = value; }
        }

        public EnumValueNameAssignerControlViewModel MiscSoloFeed
        {
            get
            {
                return miscSoloFeed;
            }
            private set { miscSoloFeed = value; }
        }

        public override void Load()
        {
            base.Load();

            // The using block disposes the scope once every control in it has been built.
            using (AssignerScope assignerScope = new AssignerScope
            {
                Regularity = NetworkTypes.AssignerRegularity.Shared,
                Regular = 1,
                Index = 0,
                NamePrefix = "Misc.",
            })
            {
                // Scoped children load first; the names below are then bound in the same scope.
                LoadAllScopedChildren(assignerScope);

                // Binds each key to the name beside it within the "Misc." scope. MuteOn and
                // ProcessElements are not in this map.
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {
                        ConfigLock, "ConfigLock"
                    },
                    {
                        FollowPan, "FollowPan"
                    },
                    {
                        FollowMute, "FollowMute"
                    },
                    {
                        AutoMixMinusChanRemove, "AutoMixMinusChanRemove"
                    },
                    {
                        UseAltFolddown, "UseAltFolddown"
                    },
                    {
                        MiscSoloFeed, "MiscSoloFeed"
                    },
                });
            }
        }

        /// <summary>
        /// Applies the same boolean first to the process order's bay lock, then to the elements'
        /// edit lock.
        /// </summary>
        private void OnConfigLockStateChanged(object sender, EventArgs e)
        {
            ProcessElements.ProcessOrder.SetBayLockState(ConfigLock.BoolLedState);
            ProcessElements.UpdateEditLockState(ConfigLock.BoolLedState);
        }
    }
}
