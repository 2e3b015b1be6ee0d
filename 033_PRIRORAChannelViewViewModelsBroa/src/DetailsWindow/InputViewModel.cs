/*
 * Builds the view-model behind a broadcast channel input's details window. The constructor creates
 * a fixed set of assigner control view-models (LED switches, real-valued controls, LEDs, a meter,
 * a reassign matrix and its presets), registers them as children and exposes each through a
 * read-only property. Load then binds them by name inside one assigner scope. Two pieces of state
 * are kept in step through event handlers. One is a record-return source label, driven by five
 * follow LEDs and by the validity of the record-return active LED. The other is the shared presets
 * view-model, whose output metering section is made available when the input is selected. The
 * constructor must run its steps in order, because later children are built from values that
 * earlier ones produce.
 */
using System;
using System.Collections.Generic;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Presets;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    /// <summary>
    /// Derives from SelectablePanelViewModel, whose SelectableViewControls, AddChildren,
    /// LoadAllScopedChildren and OnPropertyChanged members this class relies on.
    /// </summary>
    public class InputViewModel : SelectablePanelViewModel
    {
        /// <summary>
        /// Presets view-model passed to the constructor and held for the instance's lifetime; only
        /// OnSelectedChanged uses it, to mark a preset UI section as available.
        /// </summary>
        private readonly PathPresetsViewModel parentPropStore;
        /// <summary>
        /// Each readonly field below backs one get-only property of a different name, for example
        /// variableInitialized behind Selected; it goes into SelectableViewControls under
        /// "InputSelected" and is the only control not passed to AddChildren.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel variableInitialized;
        private readonly NetIOMicAmpControlsViewModel fontInitialized;
        private readonly AnalogInputControlsViewModel parentHandler;
        private readonly LedSwitchAssignerControlViewModel firstManager;
        private readonly LedSwitchAssignerControlViewModel previousCancel;
        private readonly LedSwitchAssignerControlViewModel namesHeader;
        private readonly LedSwitchAssignerControlViewModel previousUrl;
        private readonly LedSwitchAssignerControlViewModel rootWindow;
        private readonly LedSwitchAssignerControlViewModel sessionAvailable;
        private readonly LedSwitchAssignerControlViewModel valuesID;
        /// <summary>
        /// Follow LEDs keyed 0 to 4; key 0 stands for the local record return and keys 1 to 4 are
        /// turned into "Follow n" labels and "FollowGroup{n}RecordReturn" assigner names.
        /// </summary>
        private readonly Dictionary<int, LedSwitchAssignerControlViewModel> reasonSet;
        /// <summary>
        /// Built over the values of the follow LED dictionary, so the dictionary must be fully
        /// populated before this is constructed.
        /// </summary>
        private readonly MultiSwitchViewModel timerLength;
        private readonly LedAssignerControlViewModel namesCache;
        private readonly SelectableRealAssignerControlData parentWrapper;
        private readonly LedSwitchAssignerControlViewModel pathInstance;
        private readonly LedSwitchAssignerControlViewModel lastCaption;
        private readonly SelectableRealAssignerControlData captionID;
        private readonly SelectableRealAssignerControlData propStoreDisposed;
        private readonly SelectableRealAssignerControlData childContainer;
        private readonly SelectableRealAssignerControlData addressEnabled;
        private readonly SelectableRealAssignerControlData optionsHeader;
        private readonly SelectableRealAssignerControlData containerID;
        private readonly SelectableRealAssignerControlData urlDisposed;
        private readonly LedSwitchAssignerControlViewModel nodeHandle;
        private readonly SelectableRealAssignerControlData optionsToken;
        private readonly LedSwitchAssignerControlViewModel lastUri;
        private readonly LedSwitchAssignerControlViewModel namesDisposed;
        private readonly LedSwitchAssignerControlViewModel childVariable;
        private readonly LedSwitchAssignerControlViewModel caption;
        private readonly LedSwitchAssignerControlViewModel valuesInitialized;
        private readonly LedSwitchAssignerControlViewModel fontCount;
        private readonly SelectableRealAssignerControlData versionInstance;
        private readonly LedSwitchAssignerControlViewModel addressList;
        private readonly LedSwitchAssignerControlViewModel rootCategory;
        /// <summary>
        /// Holds a BusFeedPointNameAssignerControlViewModel through its
        /// EnumValueNameAssignerControlViewModel type; Load binds it as "OutputFeedPoint".
        /// </summary>
        private readonly EnumValueNameAssignerControlViewModel lockInstance;
        private readonly MuteStateViewModel previousNode;
        private readonly LedSwitchAssignerControlViewModel previousData;
        private readonly LedSwitchAssignerControlViewModel messageID;
        private readonly LedSwitchAssignerControlViewModel uriInstance;
        private readonly LedSwitchAssignerControlViewModel activeReason;
        private readonly LedSwitchAssignerControlViewModel propStoreInitialized;
        private readonly SelectableRealAssignerControlData userDataPosition;
        private readonly SelectableRealAssignerControlData rootGenerator;
        private readonly MeterViewModel lastGenerator;
        private readonly LedSwitchAssignerControlViewModel uriEnabled;
        private readonly ReassignMatrixViewModel generatorCount;
        private readonly ReassignMatrixPresetsViewModel idHeader;
        /// <summary>
        /// Not readonly and not created by the constructor; it stays null until code in the same
        /// assembly assigns PathRouting.
        /// </summary>
        private SingleSubjectRoutingViewModel timerHandle;
        private readonly LedAssignerControlViewModel lockCollection;
        private readonly LedAssignerControlViewModel generatorEnabled;
        private readonly LedAssignerControlViewModel syncObjectID;
        private readonly LedAssignerControlViewModel queryHeader;
        private readonly LedAssignerControlViewModel cancelDisposed;
        private readonly LedAssignerControlViewModel sessionLength;
        /// <summary>
        /// Backing store for RecordReturnSourceString; it is "Local", "Follow n" or empty, as set
        /// by the constructor and UpdateRecordReturnSString.
        /// </summary>
        private string keywordsAvailable;

        /// <summary>
        /// Creates every child control, wires three event sources to handlers and sets the initial
        /// label; after this the instance still has to be loaded by Load to bind controls to
        /// assigner names.
        /// </summary>
        public InputViewModel(PathPresetsViewModel presets)
        {
            parentPropStore = presets;

            // Selected is registered here by key rather than through AddChildren, so the base
            // class can look it up as the panel's selection control.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                {"InputSelected", (variableInitialized = new LedSwitchAssignerControlViewModel())}
            };

            // The capacity argument is only an initial size; the loop below adds five entries,
            // keys 0 through 4 inclusive, and the dictionary grows as needed.
            reasonSet = new Dictionary<int, LedSwitchAssignerControlViewModel>(4);
            for (var i = 0; i <= 4; i++)
            {
                FollowRehearsalModeDictionary.Add(i, new LedSwitchAssignerControlViewModel());
            }

            // Arguments are evaluated left to right, so fontInitialized is assigned before
            // AnalogInputControlsViewModel reads NetIoInputControls.GainCompensationPoint; moving
            // the first argument later would pass the gain compensation point from a null
            // reference.
            AddChildren(
                fontInitialized = new NetIOMicAmpControlsViewModel(),
                parentHandler = new AnalogInputControlsViewModel(NetIoInputControls.GainCompensationPoint),
                generatorCount = new ReassignMatrixViewModel(6, 6),
                idHeader = new ReassignMatrixPresetsViewModel(4),
                previousNode = new MuteStateViewModel("Output"),
                firstManager = new LedSwitchAssignerControlViewModel(),
                previousCancel = new LedSwitchAssignerControlViewModel(),
                namesHeader = new LedSwitchAssignerControlViewModel(),
                previousUrl = new LedSwitchAssignerControlViewModel(),
                rootWindow = new LedSwitchAssignerControlViewModel(),
                sessionAvailable = new LedSwitchAssignerControlViewModel(),
                valuesID = new LedSwitchAssignerControlViewModel(),
                timerLength = new MultiSwitchViewModel(FollowRehearsalModeDictionary.Values),
                namesCache = new LedAssignerControlViewModel(),
                parentWrapper = new SelectableRealAssignerControlData(),
                pathInstance = new LedSwitchAssignerControlViewModel(),
                lastCaption = new LedSwitchAssignerControlViewModel(),
                captionID = new SelectableRealAssignerControlData(),
                propStoreDisposed = new SelectableRealAssignerControlData(),
                childContainer = new SelectableRealAssignerControlData(),
                addressEnabled = new SelectableRealAssignerControlData(),
                optionsHeader = new SelectableRealAssignerControlData(),
                containerID = new SelectableRealAssignerControlData(),
                urlDisposed = new SelectableRealAssignerControlData(),
                nodeHandle = new LedSwitchAssignerControlViewModel(),
                optionsToken = new SelectableRealAssignerControlData(),
                lastUri = new LedSwitchAssignerControlViewModel(),
                namesDisposed = new LedSwitchAssignerControlViewModel(),
                childVariable = new LedSwitchAssignerControlViewModel(),
                caption = new LedSwitchAssignerControlViewModel(),
                valuesInitialized = new LedSwitchAssignerControlViewModel(),
                fontCount = new LedSwitchAssignerControlViewModel(),
                versionInstance = new SelectableRealAssignerControlData(),
                addressList = new LedSwitchAssignerControlViewModel(),
                rootCategory = new LedSwitchAssignerControlViewModel(),
                lockInstance = new BusFeedPointNameAssignerControlViewModel(),
                previousData = new LedSwitchAssignerControlViewModel(),
                messageID = new LedSwitchAssignerControlViewModel(),
                uriInstance = new LedSwitchAssignerControlViewModel(),
                activeReason = new LedSwitchAssignerControlViewModel(),
                propStoreInitialized = new LedSwitchAssignerControlViewModel(),
                userDataPosition = new SelectableRealAssignerControlData(),
                rootGenerator = new SelectableRealAssignerControlData(),
                lastGenerator = new MeterViewModel(),
                uriEnabled = new LedSwitchAssignerControlViewModel(),
                lockCollection = new LedAssignerControlViewModel(),
                generatorEnabled = new LedAssignerControlViewModel(),
                syncObjectID = new LedAssignerControlViewModel(),
                queryHeader = new LedAssignerControlViewModel(),
                cancelDisposed = new LedAssignerControlViewModel(),
                sessionLength = new LedAssignerControlViewModel());

            // Adds the five follow LEDs as children separately, because the AddChildren call above
            // passes only the multi-switch built over them.
            for (var i = 0; i <= 4; i++)
            {
                AddChildren(FollowRehearsalModeDictionary[i]);
                // Key 0 (local) gets no change handler, so switching it alone does not refresh the
                // label; the label is recomputed only when one of keys 1 to 4 changes or when
                // validity changes.
                if (i == 0) continue;
                // Any change on a group follow LED recomputes the record-return source label.
                FollowRehearsalModeDictionary[i].BoolLedStateChanged += OnFollowIndividualChanged;
            }

            // Only a transition that leaves Selected on has an effect; see OnSelectedChanged.
            Selected.BoolLedStateChanged += OnSelectedChanged;
            // Validity of the record-return active LED decides whether the label is shown at all,
            // so validity changes also trigger a recompute.
            RecordReturnActive.OutputValidityChanged += OnOutputValidityChanged;
            // Initial label before any LED event; matches what UpdateRecordReturnSString produces
            // when no group LED is lit and the output is valid.
            RecordReturnSourceString = "Local";
        }

        /// <summary>
        /// Selection LED for this input panel; its on state drives OnSelectedChanged.
        /// </summary>
        public LedSwitchAssignerControlViewModel Selected
        {
            get { return variableInitialized; }
        }

        /// <summary>
        /// Mic amp controls; the constructor also reads GainCompensationPoint from this to build
        /// AnalogInputs.
        /// </summary>
        public NetIOMicAmpControlsViewModel NetIoInputControls
        {
            get { return fontInitialized; }
        }

        public AnalogInputControlsViewModel AnalogInputs
        {
            get { return parentHandler; }
        }

        public LedSwitchAssignerControlViewModel SourceAIn
        {
            get { return firstManager; }
        }

        public LedSwitchAssignerControlViewModel SourceBIn
        {
            get { return previousCancel; }
        }

        public LedSwitchAssignerControlViewModel InputTone
        {
            get { return namesHeader; }
        }

        public LedSwitchAssignerControlViewModel SourceAPreTrimSolo
        {
            get { return previousUrl; }
        }

        public LedSwitchAssignerControlViewModel SourceBPreTrimSolo
        {
            get { return rootWindow; }
        }

        public LedSwitchAssignerControlViewModel RecordReturnPreTrimSolo
        {
            get { return sessionAvailable; }
        }

        public LedSwitchAssignerControlViewModel RecordReturnIn
        {
            get { return valuesID; }
        }

        /// <summary>
        /// Exposed as the mutable dictionary itself, so callers share the same five LEDs that the
        /// label logic and Load enumerate.
        /// </summary>
        public Dictionary<int, LedSwitchAssignerControlViewModel> FollowRehearsalModeDictionary
        {
            get { return reasonSet; }
        }

        /// <summary>
        /// Multi-switch grouping the five follow LEDs; it is not given an assigner name in Load.
        /// </summary>
        public MultiSwitchViewModel RecordReturnMultiSwitch
        {
            get { return timerLength; }
        }

        /// <summary>
        /// Its OutputValid value gates the label: Invalid blanks it, any other value lets the
        /// follow LEDs choose it.
        /// </summary>
        public LedAssignerControlViewModel RecordReturnActive
        {
            get { return namesCache; }
        }

        public SelectableRealAssignerControlData Trim
        {
            get { return parentWrapper; }
        }

        public LedSwitchAssignerControlViewModel TrimSolo
        {
            get { return pathInstance; }
        }

        public LedSwitchAssignerControlViewModel Polarity
        {
            get { return lastCaption; }
        }

        public SelectableRealAssignerControlData LRFrontTrim
        {
            get { return captionID; }
        }

        public SelectableRealAssignerControlData CentreTrim
        {
            get { return propStoreDisposed; }
        }

        public SelectableRealAssignerControlData LRRearTrim
        {
            get { return childContainer; }
        }

        public SelectableRealAssignerControlData LFETrim
        {
            get { return addressEnabled; }
        }

        public SelectableRealAssignerControlData SideTrim
        {
            get { return optionsHeader; }
        }

        public SelectableRealAssignerControlData TopFrontTrim
        {
            get { return containerID; }
        }

        public SelectableRealAssignerControlData TopRearTrim
        {
            get { return urlDisposed; }
        }

        /// <summary>
        /// Bound in Load under "MSDecode", whose capitalisation differs from this property's name.
        /// </summary>
        public LedSwitchAssignerControlViewModel MsDecode
        {
            get { return nodeHandle; }
        }

        public SelectableRealAssignerControlData StereoBalance
        {
            get { return optionsToken; }
        }

        public LedSwitchAssignerControlViewModel PhaseL
        {
            get { return lastUri; }
        }

        public LedSwitchAssignerControlViewModel PhaseR
        {
            get { return namesDisposed; }
        }

        public LedSwitchAssignerControlViewModel MonoLRReverse
        {
            get { return childVariable; }
        }

        public LedSwitchAssignerControlViewModel MonoL
        {
            get { return caption; }
        }

        public LedSwitchAssignerControlViewModel MonoR
        {
            get { return valuesInitialized; }
        }

        public LedSwitchAssignerControlViewModel MonoLR
        {
            get { return fontCount; }
        }

        public SelectableRealAssignerControlData OutputLevel
        {
            get { return versionInstance; }
        }

        public LedSwitchAssignerControlViewModel OutputMute
        {
            get { return addressList; }
        }

        public LedSwitchAssignerControlViewModel OutputMuteFollow
        {
            get { return rootCategory; }
        }

        public EnumValueNameAssignerControlViewModel OutputFeedPoint
        {
            get { return lockInstance; }
        }

        public MuteStateViewModel OutputMuteState
        {
            get { return previousNode; }
        }

        public LedSwitchAssignerControlViewModel TalkbackToOutput
        {
            get { return previousData; }
        }

        public LedSwitchAssignerControlViewModel LocalTalkbackToOutput
        {
            get { return messageID; }
        }

        public LedSwitchAssignerControlViewModel IdentToOutput
        {
            get { return uriInstance; }
        }

        public LedSwitchAssignerControlViewModel ToneToOutput
        {
            get { return activeReason; }
        }

        public LedSwitchAssignerControlViewModel OutputToMiscSolo
        {
            get { return propStoreInitialized; }
        }

        public SelectableRealAssignerControlData TalkbackDimLevel
        {
            get { return userDataPosition; }
        }

        public SelectableRealAssignerControlData BackFeedLevel
        {
            get { return rootGenerator; }
        }

        public MeterViewModel BackFeedMeter
        {
            get { return lastGenerator; }
        }

        public LedSwitchAssignerControlViewModel CueInput
        {
            get { return uriEnabled; }
        }

        public ReassignMatrixViewModel ReassignMatrix
        {
            get { return generatorCount; }
        }

        public ReassignMatrixPresetsViewModel ReassignMatrixPresets
        {
            get { return idHeader; }
        }

        /// <summary>
        /// Read/write routing view-model; it is neither a registered child nor bound in Load, so
        /// any loading it needs happens elsewhere.
        /// </summary>
        public SingleSubjectRoutingViewModel PathRouting
        {
            get { return timerHandle; }
            internal set { timerHandle = value; }
        }

        public LedAssignerControlViewModel InputIsRoutable
        {
            get { return lockCollection; }
        }

        public LedAssignerControlViewModel OutputIsRoutable
        {
            get { return generatorEnabled; }
        }

        public LedAssignerControlViewModel CueInputIsRoutable
        {
            get { return syncObjectID; }
        }

        public LedAssignerControlViewModel LocalTalkbackInputIsRoutable
        {
            get { return queryHeader; }
        }

        public LedAssignerControlViewModel InputReorderEnable
        {
            get { return cancelDisposed; }
        }

        public LedAssignerControlViewModel FormatAwareTrimEnable
        {
            get { return sessionLength; }
        }

        /// <summary>
        /// Bindable label for the record-return source, raising a property change notification when
        /// set.
        /// </summary>
        public string RecordReturnSourceString
        {
            get { return keywordsAvailable; }
            set
            {
                // Skips assignment and notification when the value is unchanged, so repeated
                // recomputes with the same result raise no PropertyChanged.
                if (value == keywordsAvailable) return;
                keywordsAvailable = value;
                OnPropertyChanged(nameof(RecordReturnSourceString));
            }
        }

        /// <summary>
        /// Forwards validity changes of the record-return active LED to the shared label update.
        /// </summary>
        private void OnOutputValidityChanged(object outputValid, EventArgs e)
        {
            UpdateRecordReturnSString();
        }

        /// <summary>
        /// Sender and arguments are ignored; the current state is read directly from Selected.
        /// </summary>
        private void OnSelectedChanged(object selectedValid, EventArgs e)
        {
            // When the input becomes selected, offers the OutputMetering section to the presets
            // view-model under its full display name; deselecting leaves the presets untouched.
            if (Selected.BoolLedState)
                parentPropStore.SetAvailableSection(PresetUISection.OutputMetering,
                                                    PresetUISection.OutputMetering.FullDisplayName());
        }

        /// <summary>
        /// Shared handler for group follow LEDs 1 to 4; it ignores which LED fired and recomputes
        /// from all of them.
        /// </summary>
        private void OnFollowIndividualChanged(object sender, EventArgs e)
        {
            UpdateRecordReturnSString();
        }

        /// <summary>
        /// Derives the record-return label from the active LED's validity and the follow LEDs' on
        /// states; both event handlers call this, so it always recomputes from scratch.
        /// </summary>
        private void UpdateRecordReturnSString()
        {
            // An invalid record-return output blanks the label no matter which follow LEDs are
            // lit.
            if (RecordReturnActive.OutputValid == OutputValidity.Invalid)
            {
                RecordReturnSourceString = string.Empty;
                return;
            }
            // Starts at 0, so with no LED lit, or only key 0 lit, the result is "Local".
            var currentRecordReturn = 0;
            // Every lit entry overwrites the result, so when several are lit the one enumerated
            // last wins; with only LED 2 lit the result is 2.
            foreach (var led in FollowRehearsalModeDictionary)
                if (led.Value.BoolLedState)
                    currentRecordReturn = led.Key;
            // Key 0 maps to "Local", any other key n to "Follow n"; for example a result of 3
            // gives "Follow 3".
            RecordReturnSourceString = currentRecordReturn == 0 ? "Local" : $"Follow {currentRecordReturn}";
        }

        /// <summary>
        /// Binds the child controls to assigner names; it assumes the constructor has created every
        /// control and filled the follow LED dictionary.
        /// </summary>
        public override void Load()
        {
            // Base loading runs first, before this panel's scoped bindings are built.
            base.Load();

            // One scope is used for all bindings in this method, with NamePrefix "ChannelInput.",
            // Regular 1 and Index 0; the using block disposes it once all controls are built.
            using (var assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.PartRegular,
                Regular = 1,
                Index = 0,
                NamePrefix = "ChannelInput."
            })
            {
                // Loads the registered children within the scope before the explicit name bindings
                // below.
                LoadAllScopedChildren(assignerScope);

                // Maps each named control to its assigner name, normally the same as the property
                // name; controls not listed here, such as the meter, matrix and multi-switch, get
                // no explicit name in this call.
                Extensions.BuildAssignerControls(assignerScope,
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        {SourceAIn, "SourceAIn"},
                        {SourceBIn, "SourceBIn"},
                        {InputTone, "InputTone"},
                        {SourceAPreTrimSolo, "SourceAPreTrimSolo"},
                        {SourceBPreTrimSolo, "SourceBPreTrimSolo"},
                        {RecordReturnPreTrimSolo, "RecordReturnPreTrimSolo"},
                        {RecordReturnIn, "RecordReturnIn"},
                        {RecordReturnActive, "RecordReturnActive"},
                        {Trim, "Trim"},
                        {TrimSolo, "TrimSolo"},
                        {Polarity, "Polarity"},
                        {LRFrontTrim, "LRFrontTrim"},
                        {CentreTrim, "CentreTrim"},
                        {LRRearTrim, "LRRearTrim"},
                        {LFETrim, "LFETrim"},
                        {SideTrim, "SideTrim"},
                        {TopFrontTrim, "TopFrontTrim"},
                        {TopRearTrim, "TopRearTrim"},
                        {MsDecode, "MSDecode"},
                        {StereoBalance, "StereoBalance"},
                        {PhaseL, "PhaseL"},
                        {PhaseR, "PhaseR"},
                        {MonoLRReverse, "MonoLRReverse"},
                        {MonoL, "MonoL"},
                        {MonoR, "MonoR"},
                        {MonoLR, "MonoLR"},
                        {OutputLevel, "OutputLevel"},
                        {OutputMute, "OutputMute"},
                        {OutputMuteFollow, "OutputMuteFollow"},
                        {OutputFeedPoint, "OutputFeedPoint"},
                        {TalkbackToOutput, "TalkbackToOutput"},
                        {LocalTalkbackToOutput, "LocalTalkbackToOutput"},
                        {IdentToOutput, "IdentToOutput"},
                        {ToneToOutput, "ToneToOutput"},
                        {OutputToMiscSolo, "OutputToMiscSolo"},
                        {TalkbackDimLevel, "TalkbackDimLevel"},
                        {BackFeedLevel, "BackFeedLevel"},
                        {CueInput, "CueInput"},
                        {InputIsRoutable, "InputIsRoutable"},
                        {OutputIsRoutable, "OutputIsRoutable"},
                        {CueInputIsRoutable, "CueInputIsRoutable"},
                        {LocalTalkbackInputIsRoutable, "LocalTalkbackInputIsRoutable"},
                        {InputReorderEnable, "InputReorderEnable"},
                        {FormatAwareTrimEnable, "FormatAwareTrimEnable"}
                    });

                // The follow LEDs are bound separately because their names are built from their
                // dictionary keys.
                foreach (var led in FollowRehearsalModeDictionary)
                {
                    // Key 0 becomes "FollowLocalRecordReturn"; other keys follow the group
                    // pattern, so key 4 becomes "FollowGroup4RecordReturn".
                    if (led.Key == 0)
                        assignerScope.BuildAssignerControl(led.Value, "FollowLocalRecordReturn");
                    else
                        assignerScope.BuildAssignerControl(led.Value, $"FollowGroup{led.Key}RecordReturn");
                }
            }
        }
    }
}
