/*
 * Splits an auto-mix rack's sixteen bands and overview meters into two groups of eight, so a view
 * can show one group at a time, and keeps the choice of group in step with two page-select
 * assigner controls. A UI command does not change the shown group itself. It sends a press to the
 * page-1 or page-2 control, and each control's DisplayChanged event returns an LED status that
 * sets DisplayBands9To16. The two controls are created in LoadInScope, so LoadInScope has to run
 * before either toggle command executes.
 */
using System.Linq;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.AutoMix
{
    public class SixteenBandAutoMixViewModel : AutoMixViewModel
    {
        #region Constructor

        public SixteenBandAutoMixViewModel()
            : base(EffectsRackType.CuemixK16)
        {
            BuildCommands();
        }

        #endregion

        #region Fields (Public - Constants)
        /// <summary>
        /// Used both as a Take count and as a Skip offset: Skip(8).Take(8) selects indices 8 to 15,
        /// which are bands 9 to 16.
        /// </summary>
        public const int BandGroupSize = 8;
        #endregion

        #region Fields (Private)

        private EventAssignerControl _bands1to8Dsp;
        private EventAssignerControl _bands9to16Dsp;
        /// <summary>
        /// Defaults to false, so bands 1 to 8 are shown until one of the page controls reports an
        /// LED status.
        /// </summary>
        private bool _displayBands9To16;
        /// <summary>
        /// The label properties return these static arrays themselves, not copies, so all instances
        /// share them.
        /// </summary>
        private static readonly string[] Labels1To8 = { "1", "2", "3", "4", "5", "6", "7", "8" };
        private static readonly string[] Labels9To16 = { "9", "10", "11", "12", "13", "14", "15", "16" };
        private ICommand _toggleDisplayBands1To8Command;
        private ICommand _toggleDisplayBands9To16Command;
        #endregion

        #region Properties (Public)

        /// <summary>
        /// The only view state this class keeps. Both LED handlers write it, so the most recent
        /// report from either page control decides which group is shown.
        /// </summary>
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

        public string[] OverviewLabels1To8
        {
            get { return Labels1To8; }
        }
        public string[] OverviewLabels9To16
        {
            get { return Labels9To16; }
        }



        /// <summary>
        /// Every read builds a new array from OverviewMeters. If there are fewer than eight meters,
        /// the result is shorter, and it is empty when there are none.
        /// </summary>
        public MeterViewModel[] OverviewMeters1To8
        {
            get { return OverviewMeters.Take(BandGroupSize).ToArray(); }
        }

        /// <summary>
        /// Skip past the end yields nothing: with eight or fewer meters this returns an empty array
        /// and does not throw.
        /// </summary>
        public MeterViewModel[] OverviewMeters9To16
        {
            get { return OverviewMeters.Skip(BandGroupSize).Take(BandGroupSize).ToArray(); }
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

        public BandViewModel[] Bands1To8
        {
            get { return Bands.Take(BandGroupSize).ToArray(); }
        }

        public BandViewModel[] Bands9To16
        {
            get { return Bands.Skip(BandGroupSize).Take(BandGroupSize).ToArray(); }
        }

        #endregion

        #region Methods (Private)

        /// <summary>
        /// Called from the constructor, so both command properties are non-null from construction
        /// on. Each command only forwards execution to the matching private toggle method.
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
        }

        #endregion

        #region Methods (Private)

        /// <summary>
        /// Any status on page 1 other than StaticOn selects bands 9 to 16. For example, an off LED
        /// on page 1 switches the view away from 1 to 8. Arguments that are not LedValueEventArgs
        /// are ignored.
        /// </summary>
        void OnBands1To8DisplayChanged(object sender, ValueEventArgs args)
        {
            LedValueEventArgs e = args as LedValueEventArgs;

            if (e == null)
                return;

            DisplayBands9To16 = (e.LedStatus != LedStatus.StaticOn);
        }

        /// <summary>
        /// This is the mirror of the page-1 rule. StaticOn on page 2 shows bands 9 to 16, and any
        /// other status falls back to 1 to 8.
        /// </summary>
        void OnBands9To16DisplayChanged(object sender, ValueEventArgs args)
        {
            LedValueEventArgs e = args as LedValueEventArgs;

            if (e == null)
                return;

            DisplayBands9To16 = (e.LedStatus == LedStatus.StaticOn);
        }
        #endregion

        #region Methods (Public)

        /// <summary>
        /// The base class loads first. After that, each page control is created only on the first
        /// call. A later call with a different scope keeps the controls and names from the first
        /// scope and does not attach the handlers a second time.
        /// </summary>
        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);

            if (_bands1to8Dsp == null)
            {
                // The control name is the scope's NamePrefix followed by "SelectPage1". The
                // regularity, regular and index values are passed through unchanged.
                _bands1to8Dsp = new EventAssignerControl(assignerScope.NamePrefix + "SelectPage1",
                                                         assignerScope.Regularity,
                                                         assignerScope.Regular,
                                                         assignerScope.Index);
                _bands1to8Dsp.DisplayChanged += OnBands1To8DisplayChanged;
            }

            if (_bands9to16Dsp == null)
            {
                _bands9to16Dsp = new EventAssignerControl(assignerScope.NamePrefix + "SelectPage2",
                                                          assignerScope.Regularity,
                                                          assignerScope.Regular,
                                                          assignerScope.Index);
                _bands9to16Dsp.DisplayChanged += OnBands9To16DisplayChanged;
            }
        }
        #endregion

        #region Methods (Private)

        /// <summary>
        /// This only sends a press. The visible group changes later, when the control raises
        /// DisplayChanged and OnBands1To8DisplayChanged sets the flag.
        /// </summary>
        void ToggleDisplayBands1To8(object parameter)
        {
            _bands1to8Dsp.Send(SwitchValueEventArgs.Press);
        }

        void ToggleDisplayBands9To16(object parameter)
        {
            _bands9to16Dsp.Send(SwitchValueEventArgs.Press);
        }

        #endregion
    }
}
