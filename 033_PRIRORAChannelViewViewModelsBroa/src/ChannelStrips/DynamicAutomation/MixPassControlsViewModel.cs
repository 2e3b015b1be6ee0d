/*
 * Groups thirteen mix-pass controls as children of one container and exposes each one through a
 * read-only property for binding. The controls are created in the constructor. They are wired up
 * only when LoadInScope is called later: it hands the assigner scope every control paired with a
 * string name, and the scope builds the assigner control from that pairing. The nested
 * StoreAsCommandViewModel holds text typed by the user. When its command runs with non-blank text,
 * it sends that text as a text event and then clears it.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Helper;
using System.Collections.Generic;
using System.Windows.Input;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips.DynamicAutomation
{
    public class MixPassControlsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel _StoreMix;
        private readonly LedSwitchAssignerControlViewModel _AutoEnable;
        private readonly StoreAsCommandViewModel _StoreMixAs;
        private readonly LedSwitchAssignerControlViewModel _NewMix;
        private readonly ValueDisplayStringViewModel _GlideFrames;
        private readonly LedSwitchAssignerControlViewModel _Revert;
        private readonly LedSwitchAssignerControlViewModel _AutoGlide;
        private readonly LedSwitchAssignerControlViewModel _SceneRecallGlobalWrite;
        private readonly LedSwitchAssignerControlViewModel _AllReplay;
        private readonly LedSwitchAssignerControlViewModel _Discard;
        private readonly LedSwitchAssignerControlViewModel _SectionFillSet;
        private readonly LedSwitchAssignerControlViewModel _SectionFillClear;
        private readonly LedSwitchAssignerControlViewModel _WriteOnTouch;


        public MixPassControlsViewModel()
        {
            // Each readonly field is assigned inside the argument list, so creating a control and
            // registering it as a child happen in the same step. A new control needs a field, an
            // entry here, a property and an entry in LoadInScope.
            AddChildren(_StoreMix = new LedSwitchAssignerControlViewModel(),
                _AutoEnable = new LedSwitchAssignerControlViewModel(),
                _StoreMixAs = new StoreAsCommandViewModel(),
                _NewMix = new LedSwitchAssignerControlViewModel(),
                _GlideFrames = new ValueDisplayStringViewModel(),
                _Revert = new LedSwitchAssignerControlViewModel(),
                _AutoGlide = new LedSwitchAssignerControlViewModel(),
                _SceneRecallGlobalWrite = new LedSwitchAssignerControlViewModel(),
                _AllReplay = new LedSwitchAssignerControlViewModel(),
                _Discard = new LedSwitchAssignerControlViewModel(),
                _SectionFillSet = new LedSwitchAssignerControlViewModel(),
                _SectionFillClear = new LedSwitchAssignerControlViewModel(),
                _WriteOnTouch = new LedSwitchAssignerControlViewModel());


        }

        #region Properties

        public LedSwitchAssignerControlViewModel StoreMix { get { return _StoreMix; } }
        public LedSwitchAssignerControlViewModel AutoEnable { get { return _AutoEnable; } }
        public StoreAsCommandViewModel StoreMixAs { get { return _StoreMixAs; } }
        public LedSwitchAssignerControlViewModel NewMix { get { return _NewMix; } }
        public ValueDisplayStringViewModel GlideFrames { get { return _GlideFrames; } }
        public LedSwitchAssignerControlViewModel Revert { get { return _Revert; } }
        public LedSwitchAssignerControlViewModel AutoGlide { get { return _AutoGlide; } }

        public LedSwitchAssignerControlViewModel SceneRecallGlobalWrite { get { return _SceneRecallGlobalWrite; } }
        public LedSwitchAssignerControlViewModel AllReplay { get { return _AllReplay; } }
        public LedSwitchAssignerControlViewModel Discard { get { return _Discard; } }

        public LedSwitchAssignerControlViewModel SectionFillSet { get { return _SectionFillSet; } }
        public LedSwitchAssignerControlViewModel SectionFillClear { get { return _SectionFillClear; } }
        public LedSwitchAssignerControlViewModel WriteOnTouch { get { return _WriteOnTouch; } }

        #endregion

        #region Lifecycle

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The dictionary keys are the control instances and the values are names matching the
            // property names. A control listed twice would make the collection initializer throw
            // ArgumentException. A control left out of this dictionary is still a child but is
            // never built in the scope.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {StoreMix, "StoreMix"}, {AutoEnable, "AutoEnable"}, {StoreMixAs, "StoreMixAs"},
                {NewMix, "NewMix"}, {GlideFrames, "GlideFrames"},{Revert, "Revert"}, {AutoGlide, "AutoGlide"},
                {SceneRecallGlobalWrite, "SceneRecallGlobalWrite"}, {AllReplay, "AllReplay"}, {Discard, "Discard"},
                {SectionFillSet, "SectionFillSet"}, {SectionFillClear, "SectionFillClear"},{WriteOnTouch, "WriteOnTouch"}
            });
        }


        #endregion

        /// <summary>
        /// Holds the text for storing a mix under a new name and sends it through the event
        /// assigner control when the command runs.
        /// </summary>
        public class StoreAsCommandViewModel : AssignerControlViewModel
        {
            /// <summary>
            /// Starts as null until the view sets it.
            /// </summary>
            private string _StoreMixAsStr;
            private readonly ICommand _StoreMixAsCommand;

            public StoreAsCommandViewModel()
            {
                _StoreMixAsCommand = new RelayCommand(StoreMix);
            }

            public ICommand StoreMixAsCommand { get { return _StoreMixAsCommand; } }

            public string StoreMixAsStr
            {
                get { return _StoreMixAsStr; }
                set
                {
                    // Skipping unchanged values means a repeated assignment, such as clearing to
                    // "" twice, raises only one change notification.
                    if (_StoreMixAsStr == value)
                        return;
                    _StoreMixAsStr = value;
                    // The string must match the property name exactly, otherwise a bound text box
                    // is not refreshed.
                    OnPropertyChanged("StoreMixAsStr");
                }
            }

            private void StoreMix(object obj)
            {
                // Null, empty or whitespace-only text such as "  " sends nothing and leaves the
                // text as it is.
                if (!string.IsNullOrWhiteSpace(StoreMixAsStr))
                {
                    EventAssignerControl.Send(new TextValueEventArgs(StoreMixAsStr));
                    // Clearing happens after the send, so the event carries the typed text; the
                    // cleared value then resets any bound input through the property change.
                    StoreMixAsStr = "";
                }
            }
        }

    }
}
