/*
 * Splits a twenty-four-band auto-mix rack's bands and overview meters into three groups of eight,
 * each paired with its own page-select assigner control, command and visibility flag. A toggle
 * command sends a press to its page control. The flag changes only when that control reports an
 * LED status through DisplayChanged. Each handler sets only its own flag from StaticOn, so the
 * three flags are independent, and any number of them can be true at once. The page controls are
 * created in LoadInScope, which therefore has to run before any toggle command executes.
 */
using System.Linq;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.AutoMix
{
    public class TwentyfourBandAutoMixViewModel : AutoMixViewModel
    {
        #region Constructor

        public TwentyfourBandAutoMixViewModel()
            : base(EffectsRackType.CuemixK24)
        {
            // These run before any page control exists, so they set the starting view: group 1 to
            // 8 visible. Only DisplayBands1To8 actually changes here and raises a notification,
            // because the other two fields already default to false.
            DisplayBands1To8 = true;
            DisplayBands9To16 = false;
            DisplayBands17To24 = false;

            BuildCommands();
        }

        #endregion

        #region Fields (Public - Constants)
        /// <summary>
        /// The third group starts at BandGroupSize*2 = 16, so Skip(16).Take(8) selects indices 16
        /// to 23, which are bands 17 to 24.
        /// </summary>
        public const int BandGroupSize = 8;
        #endregion

        #region Fields (Private)

        private EventAssignerControl _bands1To8Dsp;
        private EventAssignerControl _bands9To16Dsp;
        private EventAssignerControl _bands17To24Dsp;
        private bool _displayBands1To8;
        private bool _displayBands9To16;
        private bool _displayBands17To24;
        /// <summary>
        /// Each array has eight entries, one per meter column in a group. The group's range is
        /// spelled out one character per column, with blanks around it, rather than numbering each
        /// band.
        /// </summary>
        private static readonly string[] Labels1To8 = { " ", " ", " ", "1", "/", "8", " ", " " };
        private static readonly string[] Labels9To16 = { " ", " ", "9", "/", "1", "6", " ", " " };
        private static readonly string[] Labels17To24 = { " ", " ", "1", "7", "/", "2", "4", " " };
        private ICommand _toggleDisplayBands1To8Command;
        private ICommand _toggleDisplayBands9To16Command;
        private ICommand _toggleDisplayBands17To24Command;
        #endregion

        #region Properties (Public)

        /// <summary>
        /// This is set only by the constructor and by OnBands1To8DisplayChanged. The setter raises
        /// PropertyChanged only when the value actually differs.
        /// </summary>
        public bool DisplayBands1To8
        {
            get { return _displayBands1To8; }
            set
            {
                if (_displayBands1To8 != value)
                {
                    _displayBands1To8 = value;
                    OnPropertyChanged("DisplayBands1To8");
                }
            }
        }

        public bool DisplayBands9To16
        {
            get { return _displayBands9To16; }
            set
            {
                if (_displayBands9To16 != value)
                {
                    _displayBands9To16 = value;
                    OnPropertyChanged("DisplayBands9To16");
                }
            }
        }

        public bool DisplayBands17To24
        {
            get { return _displayBands17To24; }
            set
            {
                if (_displayBands17To24 != value)
                {
                    _displayBands17To24 = value;
                    OnPropertyChanged("DisplayBands17To24");
                }
            }
        }

        public string[] OverviewLabels1To8
        {
            get { return Labels1To8; }
        }
        public string[] OverviewLabels9To16
        {
            get { return Labels9To16; }
        }
        public string[] OverviewLabels17To24
        {
            get { return Labels17To24; }
        }

        /// <summary>
        /// Every read builds a new array. With fewer than eight meters it is shorter, and with none
        /// it is empty.
        /// </summary>
        public MeterViewModel[] OverviewMeters1To8
        {
            get { return OverviewMeters.Take(BandGroupSize).ToArray(); }
        }

        public MeterViewModel[] OverviewMeters9To16
        {
            get { return OverviewMeters.Skip(BandGroupSize).Take(BandGroupSize).ToArray(); }
        }

        public MeterViewModel[] OverviewMeters17To24
        {
            // With twenty-four meters this yields indices 16 to 23. With sixteen or fewer it
            // yields an empty array rather than throwing.
            get { return OverviewMeters.Skip(BandGroupSize*2).Take(BandGroupSize).ToArray(); }
        }

        public ICommand ToggleDisplayBands1To8Command
        {
            get { return _toggleDisplayBands1To8Command; }
            private set { _toggleDisplayBands1To8Command = value; }
        }

        public ICommand ToggleDisplayBands9To16Command
        {
            get { return _toggleDisplayBands9To16Command; }
            private set { _toggleDisplayBands9To16Command = value; }
        }

        public ICommand ToggleDisplayBands17To24Command
        {
            get { return _toggleDisplayBands17To24Command; }
            private set { _toggleDisplayBands17To24Command = value; }
        }

        /// <summary>
        /// Like the meter groups, each read takes a fresh slice of Bands. Changes to the returned
        /// array are not written back to Bands.
        /// </summary>
        public BandViewModel[] Bands1To8
        {
            get { return Bands.Take(BandGroupSize).ToArray(); }
        }

        public BandViewModel[] Bands9To16
        {
            get { return Bands.Skip(BandGroupSize).Take(BandGroupSize).ToArray(); }
        }

        public BandViewModel[] Bands17To24
        {
            get { return Bands.Skip(BandGroupSize*2).Take(BandGroupSize).ToArray(); }
        }

        #endregion

        #region Methods (Private)

        /// <summary>
        /// Called from the constructor after the initial flags are set. Each command only forwards
        /// execution to the toggle method for its group.
        /// </summary>
        void BuildCommands()
        {
            ToggleDisplayBands1To8Command = new AttachedCommandBehavior.SimpleCommand
                                            {
                                                ExecuteDelegate = ToggleDisplayBands1To8
                                            };

            ToggleDisplayBands9To16Command = new AttachedCommandBehavior.SimpleCommand
                                             {
                                                 ExecuteDelegate = ToggleDisplayBands9To16
                                             };

            ToggleDisplayBands17To24Command = new AttachedCommandBehavior.SimpleCommand
                                              {
                                                  ExecuteDelegate = ToggleDisplayBands17To24
                                              };
        }

        #endregion

        #region Methods (Private)

        /// <summary>
        /// StaticOn shows bands 1 to 8, and any other LED status hides them. Arguments that are not
        /// LedValueEventArgs leave the flag unchanged. The other two flags are not touched.
        /// </summary>
        void OnBands1To8DisplayChanged(object sender, ValueEventArgs args)
        {
            LedValueEventArgs e = args as LedValueEventArgs;

            if (e == null)
                return;

            DisplayBands1To8 = (e.LedStatus == LedStatus.StaticOn);
        }

        /// <summary>
        /// This follows the same rule for page 2. It affects only DisplayBands9To16, so groups 1 to
        /// 8 or 17 to 24 can stay visible at the same time.
        /// </summary>
        void OnBands9To16DisplayChanged(object sender, ValueEventArgs args)
        {
            LedValueEventArgs e = args as LedValueEventArgs;

            if (e == null)
                return;

            DisplayBands9To16 = (e.LedStatus == LedStatus.StaticOn);
        }

        /// <summary>
        /// This follows the same rule for page 3, and it affects only DisplayBands17To24.
        /// </summary>
        void OnBands17To24DisplayChanged(object sender, ValueEventArgs args)
        {
            LedValueEventArgs e = args as LedValueEventArgs;

            if (e == null)
                return;

            DisplayBands17To24 = (e.LedStatus == LedStatus.StaticOn);
        }
        #endregion

        #region Methods (Public)

        /// <summary>
        /// The base class loads first. Then each of the three page controls is created once, on the
        /// first call. Later calls, even with another scope, keep the existing controls and do not
        /// attach the handlers again.
        /// </summary>
        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);

            if (_bands1To8Dsp == null)
            {
                _bands1To8Dsp = new EventAssignerControl(assignerScope.NamePrefix + "SelectPage1",
                                                         assignerScope.Regularity,
                                                         assignerScope.Regular,
                                                         assignerScope.Index);
                _bands1To8Dsp.DisplayChanged += OnBands1To8DisplayChanged;
            }

            if (_bands9To16Dsp == null)
            {
                _bands9To16Dsp = new EventAssignerControl(assignerScope.NamePrefix + "SelectPage2",
                                                          assignerScope.Regularity,
                                                          assignerScope.Regular,
                                                          assignerScope.Index);
                _bands9To16Dsp.DisplayChanged += OnBands9To16DisplayChanged;
            }

            if (_bands17To24Dsp == null)
            {
                // The control names follow the pattern NamePrefix + "SelectPageN", where N is 1, 2
                // or 3 in band order.
                _bands17To24Dsp = new EventAssignerControl(assignerScope.NamePrefix + "SelectPage3",
                                                           assignerScope.Regularity,
                                                           assignerScope.Regular,
                                                           assignerScope.Index);
                _bands17To24Dsp.DisplayChanged += OnBands17To24DisplayChanged;
            }
        }
        #endregion

        #region Methods (Private)

        /// <summary>
        /// This only sends a press to the page-1 control. The flag changes later, when the control
        /// reports its LED status back through OnBands1To8DisplayChanged.
        /// </summary>
        void ToggleDisplayBands1To8(object parameter)
        {
            _bands1To8Dsp.Send(SwitchValueEventArgs.Press);
        }

        void ToggleDisplayBands9To16(object parameter)
        {
            _bands9To16Dsp.Send(SwitchValueEventArgs.Press);
        }

        void ToggleDisplayBands17To24(object parameter)
        {
            _bands17To24Dsp.Send(SwitchValueEventArgs.Press);
        }

        #endregion
    }
}
