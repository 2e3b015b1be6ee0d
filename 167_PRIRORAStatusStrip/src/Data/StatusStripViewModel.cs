/*
 * Builds the status-strip view model as a container of 28 child view models, binds 25 of them by
 * name to controls inside one continuous assigner scope when loaded, and derives a few
 * display-only properties from them. Child events drive the derived values. Time-of-day,
 * valid-timecode and timecode-value changes recompute TimeDisplayString and announce
 * StatusBarTimeDisplayIsVisible. An MMC locate change sets a "*" suffix and recomputes the time
 * string, and preview-mode or cue-text changes announce SelectedCueShortName. Messages queued on
 * the current-message child are passed to the full message list, and the two redundancy-icon view
 * models are supplied from outside through their setters rather than created as children.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Connectivity;
using PRIRORA.ViewModel.StatusMessage;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.StatusStrip.Data
{
    public class StatusStripViewModel : ContainerViewModel
    {
        /// <summary>
        /// Placeholder for timecode mode while no valid timecode has been received;
        /// UpdateTimeDisplayString writes the same text as a literal.
        /// </summary>
        private const string NoTimecodeText = "--:--:--:--";

        private const string EllipsisText = "...";

        /// <summary>
        /// One trace source shared by every instance; within this class it is written only when the
        /// MMC locate state changes.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("StatusStripViewModel");

        private string _timeDisplayString;

        /// <summary>
        /// Appended to the timecode in timecode mode. It is "*" while the MMC locate LED is lit and
        /// "" after it goes dark. It is null until the first MMC locate event, which C# string
        /// concatenation treats as empty.
        /// </summary>
        private string _mmcLocateSuffix;

        private readonly StatusMessageListViewModel _allStatusMessages;

        private readonly CurrentStatusMessageViewModel _currentStatusMessage;

        private readonly LabelDisplayViewModel _selectedCue;

        private readonly MixPassNameViewModel _currentMixPass;

        private readonly IntAssignerControlViewModel _rollbackCount;

        private readonly LedAssignerControlViewModel _dynAutomationEnabled;

        private readonly LedAssignerControlViewModel _dynAutomationPendingData;

        private readonly LabelDisplayViewModel _timecodeDisplay;

        private readonly LedAssignerControlViewModel _actualAndRequestedFrameRatesDiffer;

        private readonly LedAssignerControlViewModel _mmcLocateReceived;

        private readonly LedAssignerControlViewModel _validTimecodeReceived;

        private readonly ShowfileStatusViewModel _showfileStatus;

        private readonly UriStringViewModel _showfileName;

        private readonly LabelDisplayViewModel _selectedChannelType;

        private readonly LabelDisplayViewModel _selectedChannel;

        private readonly LedSwitchAssignerControlViewModel _timeDisplayIsTimeOfDay;

        private readonly ConnectivityStatusViewModel _connectivityStatus;

        private readonly LedAssignerControlViewModel _globalRehearseModeStatus;

        private readonly LedAssignerControlViewModel _group1RehearseModeStatus;

        private readonly LedAssignerControlViewModel _group2RehearseModeStatus;

        private readonly LedAssignerControlViewModel _group3RehearseModeStatus;

        private readonly LedAssignerControlViewModel _group4RehearseModeStatus;

        private readonly LedAssignerControlViewModel _soloInPlaceModeStatus;

        private readonly EnumAssignerControlViewModel<SampleRate> _sampleRate;

        /// <summary>
        /// Unlike the other children, these two are neither created nor added in the constructor,
        /// so they stay null until a caller assigns them through RedundancyIconsT1 and
        /// RedundancyIconsT2.
        /// </summary>
        private RedundancyIconsViewModel _redundancyIconsT1;

        private RedundancyIconsViewModel _redundancyIconsT2;

        private readonly OcpBackupSurfaceStatusViewModel _backupSurfaceStatus;

        private readonly DdmConnectionStatusViewModel _ddmConnectionStatus;

        private readonly LedAssignerControlViewModel _expiredLicencesStatus;

        private readonly BoolAssignerControlViewModel _previewModeEnabled;

        public StatusStripViewModel()
        {
            // Each element both assigns a readonly field and registers that same instance as a
            // child; the array order is the order handed to AddChildren.
            PRIRORA.UIFramework.ViewModel[] children = new PRIRORA.UIFramework.ViewModel[28]
            {
                (_currentStatusMessage = new CurrentStatusMessageViewModel()),
                (_globalRehearseModeStatus = new LedAssignerControlViewModel()),
                (_soloInPlaceModeStatus = new LedAssignerControlViewModel()),
                (_connectivityStatus = new ConnectivityStatusViewModel()),
                (_selectedCue = new LabelDisplayViewModel()),
                (_currentMixPass = new MixPassNameViewModel()),
                (_rollbackCount = new IntAssignerControlViewModel()),
                (_showfileStatus = new ShowfileStatusViewModel()),
                (_showfileName = new UriStringViewModel("")),
                (_timecodeDisplay = new LabelDisplayViewModel()),
                (_actualAndRequestedFrameRatesDiffer = new LedAssignerControlViewModel()),
                (_mmcLocateReceived = new LedAssignerControlViewModel()),
                (_validTimecodeReceived = new LedAssignerControlViewModel()),
                (_selectedChannelType = new LabelDisplayViewModel()),
                (_selectedChannel = new LabelDisplayViewModel()),
                (_timeDisplayIsTimeOfDay = new LedSwitchAssignerControlViewModel()),
                (_allStatusMessages = new StatusMessageListViewModel()),
                (_sampleRate = new EnumAssignerControlViewModel<SampleRate>()),
                (_group1RehearseModeStatus = new LedAssignerControlViewModel()),
                (_group2RehearseModeStatus = new LedAssignerControlViewModel()),
                (_group3RehearseModeStatus = new LedAssignerControlViewModel()),
                (_group4RehearseModeStatus = new LedAssignerControlViewModel()),
                (_dynAutomationEnabled = new LedAssignerControlViewModel()),
                (_dynAutomationPendingData = new LedAssignerControlViewModel()),
                (_backupSurfaceStatus = new OcpBackupSurfaceStatusViewModel()),
                (_ddmConnectionStatus = new DdmConnectionStatusViewModel()),
                (_expiredLicencesStatus = new LedAssignerControlViewModel()),
                (_previewModeEnabled = new BoolAssignerControlViewModel())
            };
            AddChildren(children);
            // Subscriptions are made once every child exists. Three separate sources feed the same
            // time-display handler, so a change to any of them recomputes the time string and its
            // visibility.
            CurrentStatusMessage.MessageQueued += CurrentStatusMessageOnMessageQueued;
            TimeDisplayIsTimeOfDay.BoolLedStateChanged += OnTimeDisplaySourceChanged;
            ValidTimecodeReceived.BoolStateChanged += OnTimeDisplaySourceChanged;
            TimecodeDisplay.ValueChanged += OnTimeDisplaySourceChanged;
            MmcLocateReceived.BoolStateChanged += MmcLocateReceivedOnStateChanged;
            PreviewModeEnabled.BoolValueChanged += OnSelectedCueDisplayChanged;
            SelectedCue.ValueChanged += OnSelectedCueDisplayChanged;
        }

        public StatusMessageListViewModel AllStatusMessages => _allStatusMessages;

        public CurrentStatusMessageViewModel CurrentStatusMessage => _currentStatusMessage;

        public LabelDisplayViewModel SelectedCue => _selectedCue;

        /// <summary>
        /// Cue text cut to fit the strip, with a smaller budget while preview mode is on. Outside
        /// preview, a value longer than 74 characters is cut with limit 70 and gets "...", or limit
        /// 71 and "... -" when it ends with "-". In preview mode the threshold is 66, with limits
        /// 62 and 63. Values at or under the threshold are returned as they are.
        /// </summary>
        public string SelectedCueShortName
        {
            get
            {
                // num stays 0 when no cut is needed, which is what the final check tests; text
                // starts as the ellipsis and may gain " -".
                int num = 0;
                string text = "...";
                if (!PreviewModeEnabled.BoolValue)
                {
                    // The test is strictly greater than, so a 74-character cue is shown whole and
                    // a 75-character one is cut. For example, an 80-character cue ending in "-"
                    // gives num 71 and text "... -".
                    if (SelectedCue.Value.Length > 74)
                    {
                        if (SelectedCue.Value.EndsWith("-"))
                        {
                            num = 71;
                            text += " -";
                        }
                        else
                        {
                            num = 70;
                        }
                    }
                }
                else if (SelectedCue.Value.Length > 66)
                {
                    // Same rule as outside preview, shifted down by 8. A 70-character cue ending
                    // in "-" gives num 63 and text "... -"; one not ending in "-" gives num 62 and
                    // "...".
                    if (SelectedCue.Value.EndsWith("-"))
                    {
                        num = 63;
                        text += " -";
                    }
                    else
                    {
                        num = 62;
                    }
                }
                if (num <= 0)
                {
                    return SelectedCue.Value;
                }
                // num is passed to StringHelperFunctions.Truncate as its limit, and the ellipsis
                // text is appended after its result.
                return StringHelperFunctions.Truncate(SelectedCue.Value, num) + text;
            }
        }

        public MixPassNameViewModel CurrentMixPass => _currentMixPass;

        public IntAssignerControlViewModel RollbackCount => _rollbackCount;

        public LedAssignerControlViewModel DynAutomationEnabled => _dynAutomationEnabled;

        public LedAssignerControlViewModel DynAutomationPendingData => _dynAutomationPendingData;

        public LabelDisplayViewModel TimecodeDisplay => _timecodeDisplay;

        public LedAssignerControlViewModel ActualAndRequestedFrameRatesDiffer => _actualAndRequestedFrameRatesDiffer;

        public LedAssignerControlViewModel MmcLocateReceived => _mmcLocateReceived;

        public LedAssignerControlViewModel ValidTimecodeReceived => _validTimecodeReceived;

        public ShowfileStatusViewModel ShowfileStatus => _showfileStatus;

        public UriStringViewModel ShowfileName => _showfileName;

        public LabelDisplayViewModel SelectedChannelType => _selectedChannelType;

        public LabelDisplayViewModel SelectedChannel => _selectedChannel;

        public LedSwitchAssignerControlViewModel TimeDisplayIsTimeOfDay => _timeDisplayIsTimeOfDay;

        public ConnectivityStatusViewModel ConnectivityStatus => _connectivityStatus;

        public LedAssignerControlViewModel GlobalRehearseModeStatus => _globalRehearseModeStatus;

        public LedAssignerControlViewModel Group1RehearseModeStatus => _group1RehearseModeStatus;

        public LedAssignerControlViewModel Group2RehearseModeStatus => _group2RehearseModeStatus;

        public LedAssignerControlViewModel Group3RehearseModeStatus => _group3RehearseModeStatus;

        public LedAssignerControlViewModel Group4RehearseModeStatus => _group4RehearseModeStatus;

        public LedAssignerControlViewModel SoloInPlaceModeStatus => _soloInPlaceModeStatus;

        public EnumAssignerControlViewModel<SampleRate> SampleRate => _sampleRate;

        /// <summary>
        /// Plain get and set with no change notification, unlike TimeDisplayString, so assigning a
        /// new icon view model raises no PropertyChanged.
        /// </summary>
        public RedundancyIconsViewModel RedundancyIconsT1
        {
            get
            {
                return _redundancyIconsT1;
            }
            set
            {
                _redundancyIconsT1 = value;
            }
        }

        public RedundancyIconsViewModel RedundancyIconsT2
        {
            get
            {
                return _redundancyIconsT2;
            }
            set
            {
                _redundancyIconsT2 = value;
            }
        }

        public OcpBackupSurfaceStatusViewModel BackupSurfaceStatus => _backupSurfaceStatus;

        public DdmConnectionStatusViewModel DdmConnectionStatus => _ddmConnectionStatus;

        public LedAssignerControlViewModel ExpiredLicencesStatus => _expiredLicencesStatus;

        public BoolAssignerControlViewModel PreviewModeEnabled => _previewModeEnabled;

        /// <summary>
        /// Computed text for the strip's time field, written only by UpdateTimeDisplayString. The
        /// setter compares with object.Equals, so recomputing an unchanged string raises no
        /// PropertyChanged.
        /// </summary>
        public string TimeDisplayString
        {
            get
            {
                return _timeDisplayString;
            }
            set
            {
                if (!object.Equals(value, _timeDisplayString))
                {
                    _timeDisplayString = value;
                    OnPropertyChanged("TimeDisplayString");
                }
            }
        }

        /// <summary>
        /// Visible whenever time of day is selected; in timecode mode, visible only while the
        /// valid-timecode LED is lit.
        /// </summary>
        public bool StatusBarTimeDisplayIsVisible
        {
            get
            {
                if (!TimeDisplayIsTimeOfDay.BoolLedState)
                {
                    return ValidTimecodeReceived.BoolLedState && !TimeDisplayIsTimeOfDay.BoolLedState;
                }
                return true;
            }
        }

        /// <summary>
        /// Raised for both preview-mode and cue-text changes, since SelectedCueShortName depends on
        /// both and has no backing field whose setter could notify.
        /// </summary>
        private void OnSelectedCueDisplayChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("SelectedCueShortName");
        }

        /// <summary>
        /// Handles the three time sources wired in the constructor. Visibility is announced here
        /// because both inputs of StatusBarTimeDisplayIsVisible are among those sources.
        /// </summary>
        private void OnTimeDisplaySourceChanged(object sender, EventArgs e)
        {
            UpdateTimeDisplayString();
            OnPropertyChanged("StatusBarTimeDisplayIsVisible");
        }

        /// <summary>
        /// Sets the suffix before recomputing, so the new string carries the current MMC state.
        /// Visibility is not announced because StatusBarTimeDisplayIsVisible does not read this
        /// LED.
        /// </summary>
        private void MmcLocateReceivedOnStateChanged(object sender, EventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "MmcLocateReceivedHandler: {0}", MmcLocateReceived.BoolLedState);
            _mmcLocateSuffix = (MmcLocateReceived.BoolLedState ? "*" : "");
            UpdateTimeDisplayString();
        }

        /// <summary>
        /// Forwards each message queued on the current-message child to
        /// AllStatusMessages.AddNewMessage, linking the two children.
        /// </summary>
        private void CurrentStatusMessageOnMessageQueued(object sender, StatusMessageItemEventArgs e)
        {
            AllStatusMessages.AddNewMessage(e.MessageItem);
        }

        /// <summary>
        /// Picks the time string by mode. In time of day, the timecode label value is used as is,
        /// with neither the validity check nor the MMC suffix. In timecode mode, the value plus
        /// suffix is used while a valid timecode is flagged, and the placeholder otherwise. For
        /// example, value "01:00:00:00" with valid timecode and MMC locate lit gives
        /// "01:00:00:00*"; with no valid timecode it gives "--:--:--:--".
        /// </summary>
        private void UpdateTimeDisplayString()
        {
            if (!TimeDisplayIsTimeOfDay.BoolLedState)
            {
                TimeDisplayString = (ValidTimecodeReceived.BoolLedState ? (TimecodeDisplay.Value + _mmcLocateSuffix) : "--:--:--:--");
                return;
            }
            TimeDisplayString = TimecodeDisplay.Value;
        }

        /// <summary>
        /// Children are loaded inside a scope at the regularity of the status bar's control group
        /// (Continuous) with regular 0. Then each assigner control is bound to its named control.
        /// Loading must come before building, so children are ready when their controls are attached.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // The scope is disposed when the using block ends, after both loading and building
            // have run inside it.
            using (AssignerScope item = new AssignerScope
            {
                Regularity = AssignerRegularity.Continuous,
                Regular = 0
            })
            {
                LoadAllScopedChildren(item);
                // Keys are the children and values the control names they bind to.
                // AllStatusMessages, BackupSurfaceStatus and DdmConnectionStatus are loaded as
                // children but get no named control in this map.
                item.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {
                        CurrentStatusMessage,
                        "CurrentStatusMessageDisplay"
                    },
                    {
                        GlobalRehearseModeStatus,
                        "StatusBarGlobalRehearseModeDisplay"
                    },
                    {
                        SoloInPlaceModeStatus,
                        "SoloInPlaceModeDisplay"
                    },
                    {
                        ConnectivityStatus,
                        "ConnectivityStatus"
                    },
                    {
                        SelectedCue,
                        "SelectedCueText"
                    },
                    {
                        CurrentMixPass,
                        "CurrentMixPass"
                    },
                    {
                        DynAutomationEnabled,
                        "AutomationEnabled"
                    },
                    {
                        DynAutomationPendingData,
                        "DynAutomationPendingData"
                    },
                    {
                        RollbackCount,
                        "RollbackCount"
                    },
                    {
                        ShowfileStatus,
                        "ShowfileSaveStatusCtrl"
                    },
                    {
                        ShowfileName,
                        "ShowfileNameCtrl"
                    },
                    {
                        TimecodeDisplay,
                        "TimecodeDisplay"
                    },
                    {
                        ActualAndRequestedFrameRatesDiffer,
                        "ActualAndRequestedFrameRatesDiffer"
                    },
                    {
                        MmcLocateReceived,
                        "MmcLocateReceived"
                    },
                    {
                        ValidTimecodeReceived,
                        "ValidTimecodeReceived"
                    },
                    {
                        TimeDisplayIsTimeOfDay,
                        "StatusBarTimeIsTimeOfDay"
                    },
                    {
                        SelectedChannelType,
                        "SelectedChannelType"
                    },
                    {
                        SelectedChannel,
                        "SelectedChannelDisplay"
                    },
                    {
                        SampleRate,
                        "SampleRate"
                    },
                    {
                        Group1RehearseModeStatus,
                        "StatusBarGroup1RehearseModeDisplay"
                    },
                    {
                        Group2RehearseModeStatus,
                        "StatusBarGroup2RehearseModeDisplay"
                    },
                    {
                        Group3RehearseModeStatus,
                        "StatusBarGroup3RehearseModeDisplay"
                    },
                    {
                        Group4RehearseModeStatus,
                        "StatusBarGroup4RehearseModeDisplay"
                    },
                    {
                        ExpiredLicencesStatus,
                        "ExpiredLicencesStatus"
                    },
                    {
                        PreviewModeEnabled,
                        "PreviewModeEnabled"
                    }
                });
            }
        }

        /// <summary>
        /// Only sends a press to the time-of-day switch. The time string and its visibility are not
        /// changed here; they are recomputed when that switch raises BoolLedStateChanged.
        /// </summary>
        public void ToggleTimeDisplay()
        {
            TimeDisplayIsTimeOfDay.SendPress();
        }
    }
}
