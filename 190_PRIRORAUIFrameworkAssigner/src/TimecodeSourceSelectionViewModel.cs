/*
 * Lets the user pick a timecode source for an assigner control. Prepare args supply the list of
 * valid sources and display args set Current. Selecting through SelectCommand or Select sends the
 * chosen source out through EventAssignerControl, and Current follows only once a display reports
 * it back. The two comparison methods let a view mark sources on the current port or exactly
 * matching the current source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.TempestUtils;

namespace PRIRORA.UIFramework.Assigner
{
    public sealed class TimecodeSourceSelectionViewModel : AssignerControlViewModel
    {
        private TimecodeSource _selected;
        private readonly bool _noLoadingToDo = ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;

        public TimecodeSourceSelectionViewModel()
        {
            CreateCommands();
        }

        /// <summary>
        /// Starts empty rather than null so AnySources works before any prepare.
        /// </summary>
        private List<TimecodeSource> _sources = new List<TimecodeSource>();
        public List<TimecodeSource> Sources
        {
            get { return _sources; }
            private set
            {
                // List equality is by reference, so a new list with the same sources still
                // notifies.
                if (Equals(value, _sources)) return;
                _sources = value;
                OnPropertyChanged("Sources");
                OnPropertyChanged("AnySources");
            }
        }

        public bool AnySources
        {
            get { return Sources.Any(); }
        }

        public bool FrameRateSelectionAllowed
        {
            get { return true; }
        }

        public TimecodeSource Current
        {
            get { return _selected; }
            private set
            {
                if (Equals(value, _selected)) return;
                _selected = value;
                OnPropertyChanged("Current");
            }
        }

        public ICommand SelectCommand { get; private set; }

        private void CreateCommands()
        {
            SelectCommand = new SimpleCommand {ExecuteDelegate = OnSelect};
        }

        public void Select(TimecodeSource timecodeSource)
        {
            if (EventAssignerControl != null)
            {
                EventAssignerControl.Send(new TimecodeSourceValueEventArgs(timecodeSource));
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            var spe = e as TimecodeSourcePrepareEventArgs;
            if (spe != null)
            {
                Sources = spe.ValidSources;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var sve = e as TimecodeSourceValueEventArgs;
            if (sve != null)
            {
                Current = sve.Source;
            }
        }

        public bool SourceUsesCurrentPort(TimecodeSource timecodeSource)
        {
            var current = Current;
            if (current == null) return false;
            // Only port identity is compared, so any source sharing Current's PortId and PortName
            // matches whatever its Source; a null Current matches nothing.
            return timecodeSource.PortId == current.PortId && timecodeSource.PortName == current.PortName;
        }

        public bool SourceIsCurrent(TimecodeSource timecodeSource)
        {
            var current = Current;
            if (current == null) return false;
            // Adds the Source comparison, so this is true only for sources matching Current in all
            // three fields.
            return timecodeSource.PortId == current.PortId && timecodeSource.PortName == current.PortName &&
                    timecodeSource.Source == current.Source;
        }

        private void OnSelect(object parameter)
        {
            var cd = parameter as TimecodeSource;
            // A null or wrongly typed command parameter throws instead of sending.
            if (cd == null) throw new System.ArgumentException("Expected TimecodeSource");

            Select(cd);
        }
    }
}
