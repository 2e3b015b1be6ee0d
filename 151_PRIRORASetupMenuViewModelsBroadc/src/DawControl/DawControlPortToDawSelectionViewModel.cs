/*
 * Mirrors, for one IP MIDI port, which DAW the port is assigned to and whether it carries MIDI
 * timecode, turning two assigner controls into a per-DAW selection map and two flags for the view.
 * Input does not change state directly. It requests a new value from a control, and the control's
 * change event then clears and refills SelectedDaw and updates DawIsSelected or MtcIsSelected. The
 * timecode control is bound to one device-level function, so every port instance reads the same
 * value and compares it with its own PortNumber. PortNumber is therefore needed before timecode
 * values mean anything for this port.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DawControl
{

    public class DawControlPortToDawSelectionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private bool dawIsSelected;
        private bool mtcIsSelected;
        private RealAsIntAssignerControlViewModel dawNumber;
        private RealAsIntAssignerControlViewModel midiTimecodePort;
        private Dictionary<int, bool> selectedDaw;
        private int portNumber;
        /// <summary>
        /// String that Input compares non-numeric input against to toggle timecode on this port.
        /// </summary>
        private readonly string mtcTag;

        public DawControlPortToDawSelectionViewModel()
        {
            mtcTag = "MTC";

            // Starts with every DAW regular as a key, all false, so the view can look up any DAW
            // without a missing key.
            SelectedDaw = AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw).ToDictionary(
                daw => daw, daw => false);

            AddChildren(DawNumber = new RealAsIntAssignerControlViewModel(),
                MidiTimecodePort = new RealAsIntAssignerControlViewModel());

            DawNumber.RealAsIntValueChanged += OnDawNumberChanged;
            MidiTimecodePort.RealAsIntValueChanged += OnMidiTimecodePortChanged;
        }

        public RealAsIntAssignerControlViewModel DawNumber
        {
            get { return dawNumber; }
            set
            {
                dawNumber = value;
            }
        }

        public RealAsIntAssignerControlViewModel MidiTimecodePort
        {
            get { return midiTimecodePort; }
            set
            {
                midiTimecodePort = value;
            }
        }

        public bool DawIsSelected
        {
            get { return dawIsSelected; }
            set
            {
                dawIsSelected = value;
                OnPropertyChanged("DawIsSelected");
            }
        }

        public Dictionary<int, bool> SelectedDaw
        {
            get { return selectedDaw; }
            set
            {
                selectedDaw = value;
            }
        }

        public int PortNumber
        {
            get { return portNumber; }
            set
            {
                portNumber = value;
            }
        }

        public string MtcTag
        {
            get { return mtcTag; }
        }

        public bool MtcIsSelected
        {
            get { return mtcIsSelected; }
            set
            {
                mtcIsSelected = value;
                OnPropertyChanged("MtcIsSelected");
            }
        }

        private void OnMidiTimecodePortChanged(object sender, EventArgs e)
        {
            // When the shared timecode function points at this port, the DAW entries in the map
            // are cleared so the row shows MTC instead. DawNumber itself is left unchanged.
            if (MidiTimecodePort.RealAsIntValue == PortNumber)
            {
                ClearSelectedDaws();
                NotifySelectedDawChanged();
            }

            // Min means timecode is off, so a value of Min never counts as selected, even if it
            // happens to equal PortNumber.
            MtcIsSelected = MidiTimecodePort.RealAsIntValue != MidiTimecodePort.Min &&
                MidiTimecodePort.RealAsIntValue == PortNumber;
        }

        private void OnDawNumberChanged(object sender, EventArgs e)
        {
            int daw = DawNumber.RealAsIntValue;

            // Clears every regular first and then marks the new value, so a previously selected
            // DAW does not stay true alongside the new one.
            ClearSelectedDaws();
            SelectDaw(daw);
            NotifySelectedDawChanged();

            // A DawNumber of Min means no DAW is chosen for this port.
            DawIsSelected = !(DawNumber.RealAsIntValue == DawNumber.Min);
        }

        private void ClearSelectedDaws() =>
            AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw).ForEach(DeselectDaw);

        private void NotifySelectedDawChanged() => OnPropertyChanged(nameof(SelectedDaw));

        private void SelectDaw(int daw) => SelectedDaw[daw] = true;

        public void LoadInScope(AssignerScope assignerScope)
        {
            Extensions.BuildAssignerControl(assignerScope, DawNumber, nameof(DawNumber));
            // The timecode control gets a new scope that copies only Index, Regular and
            // Regularity, so the incoming NamePrefix is not passed on.
            Extensions.BuildAssignerControl(new AssignerScope
            {
                Index = assignerScope.Index,
                Regular = assignerScope.Regular,
                Regularity = assignerScope.Regularity
            }, MidiTimecodePort, nameof(MidiTimecodePort));

            // Binds to the same device-level function id (RackA, regular 0, index 0) for every
            // port, which is why the value is shared.
            Extensions.AssignControlToFunction(MidiTimecodePort, new NetworkFunctionId(
                new FunctionId("MidiTimecodePort", AssignerRegularity.RackA, 0, 0), AssignerFunctionLocation.Device));
        }

        public void Input(object input)
        {
            int daw;

            // Input is cast to string. A numeric string toggles that DAW: "3" while DAW 3 is
            // selected requests 0, otherwise it requests 3. A number that is not a key in
            // SelectedDaw throws, and any other string that is not MtcTag does nothing.
            if (int.TryParse((string) input, out daw))
                RequestSelectDaw(SelectedDaw[daw] ? 0 : daw);
            else if (input.Equals(MtcTag))
                SendInputToIpMidiPort();
        }

        /// <summary>
        /// Only requests the value; the map and DawIsSelected update when DawNumber raises
        /// RealAsIntValueChanged.
        /// </summary>
        public void RequestSelectDaw(int dawNumber) => DawNumber.RequestSetValue(dawNumber);

        public void SendInputToIpMidiPort()
        {
            int port = MidiTimecodePort.RealAsIntValue;
            // Toggles timecode: if it already points at this port it is set back to Min (off),
            // otherwise it is moved to this port.
            MidiTimecodePort.RequestSetValue(port == PortNumber ? MidiTimecodePort.Min : PortNumber);
        }

        private void DeselectDaw(int daw)
        {
            SelectedDaw[daw] = false;
        }
    }
}
