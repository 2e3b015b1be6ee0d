/*
 * Builds the DAW setup page from four parts: a protocol selection for each DAW, a port-to-DAW
 * selection for each port regular, labels and colours for each DAW plus an MTC row, and a row of
 * transport master buttons driven by one MasterDaw control. A button press only requests a new
 * master value. The control's change event then sets Checked on every button, so the buttons
 * always follow the control rather than the press. LoadInScope binds the children under
 * "Protocol." and "PortSetup." prefixes, binds MasterDaw under the incoming scope, and gives each
 * port view model its port number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DawControl
{
    public class ProtocolAndIpMidiPortsSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private const AssignerRegularity dawRegular = AssignerRegularity.Daw;
        private const AssignerRegularity portSetupRegular = AssignerRegularity.PortSetup;
        private Dictionary<int, DawControlProtocolSelectionViewModel> dawProtocolSetupVm;
        private Dictionary<int, DawControlPortToDawSelectionViewModel> portToDawSetupVm;
        private readonly List<IndexedButtonViewModel> transportMasterSelectors;
        private Dictionary<int, DawControlSetupDisplayDetails> descriptionsAndColours;
        private readonly RealAsIntAssignerControlViewModel masterDawValueViewModel;
        private Dictionary<int, string> portDescription;
        /// <summary>
        /// One below the lowest DAW regular, used as the "no master" value; if DAWs start at 1 it
        /// is 0.
        /// </summary>
        private readonly int noMasterDaw;

        public ProtocolAndIpMidiPortsSetupViewModel()
        {
            transportMasterSelectors = new List<IndexedButtonViewModel>();

            noMasterDaw = AssignerRegularityHelper.Min(AssignerRegularity.Daw) - 1;

            DawProtocolSetupVm = AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw).ToDictionary(daw => daw,
                daw => new DawControlProtocolSelectionViewModel());
            // Each protocol view model must be a child so that it takes part in the container's
            // handling of its children.
            DawProtocolSetupVm.ForEach(AddProtocolSetupChild);

            DescriptionsAndColours = AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw).ToDictionary(
                daw => daw, daw => new DawControlSetupDisplayDetails { Description = "DAW " + daw, DawColour = ColourConstants.SetupObjectRowColourTypes[daw] });

            DawControlSetupDisplayDetails mtcDetails = new DawControlSetupDisplayDetails() { Description = "MTC", DawColour = LedColourType.Yellow };
            // The MTC row is keyed one past the highest DAW, so it cannot clash with a DAW key; if
            // DAWs end at 8 it is key 9.
            DescriptionsAndColours[AssignerRegularityHelper.Max(AssignerRegularity.Daw) + 1] = mtcDetails;

            PortToDawSetupVm = AssignerRegularityHelper.AllRegulars(AssignerRegularity.PortSetup).ToDictionary(port => port,
                    port => new DawControlPortToDawSelectionViewModel());
            PortToDawSetupVm.ForEach(AddPortSetupChild);

            // A port's description is just its number as text, e.g. 2 becomes "2".
            PortDescription = AssignerRegularityHelper.AllRegulars(AssignerRegularity.PortSetup).ToDictionary(port => port,
                port => port.ToString());

            // Creates one selector for each DAW, built with that DAW's number, all sharing one
            // press handler.
            foreach (int daw in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
            {
                IndexedButtonViewModel selector = new IndexedButtonViewModel(daw);
                selector.PressedEvent += OnTransportMasterSelectorPressed;
                TransportMasterSelectors.Add(selector);
            }

            AddChildren(TransportMasterSelectors);
            // The master control is a child like the others; its value drives Checked and its main
            // colour drives every selector's colour.
            AddChildren(masterDawValueViewModel = new RealAsIntAssignerControlViewModel());
            MasterDawValueViewModel.RealAsIntValueChanged += OnMasterDawValueChanged;

            MasterDawValueViewModel.MainColourChanged += OnMasterDawMainColourChanged;
        }

        public Dictionary<int, DawControlProtocolSelectionViewModel> DawProtocolSetupVm
        {
            get { return dawProtocolSetupVm; }
            set
            {
                dawProtocolSetupVm = value;
            }
        }

        public Dictionary<int, DawControlPortToDawSelectionViewModel> PortToDawSetupVm
        {
            get { return portToDawSetupVm; }
            set
            {
                portToDawSetupVm = value;
            }
        }

        public List<IndexedButtonViewModel> TransportMasterSelectors
        {
            get { return transportMasterSelectors; }
        }

        public Dictionary<int, DawControlSetupDisplayDetails> DescriptionsAndColours
        {
            get { return descriptionsAndColours; }
            set
            {
                descriptionsAndColours = value;
            }
        }

        public RealAsIntAssignerControlViewModel MasterDawValueViewModel
        {
            get { return masterDawValueViewModel; }
        }

        public Dictionary<int, string> PortDescription
        {
            get { return portDescription; }
            set
            {
                portDescription = value;
            }
        }

        private void OnMasterDawValueChanged(object sender, EventArgs e)
        {
            int masterDaw = MasterDawValueViewModel.RealAsIntValue;
            // Exactly the button whose index equals the master value is checked. A value that
            // matches no button's index, such as noMasterDaw, leaves them all unchecked.
            foreach (var i in TransportMasterSelectors)
                i.Checked = masterDaw == i.ButtonIndex;
        }

        private void OnTransportMasterSelectorPressed(object sender, EventArgs e)
        {
            IndexedButtonViewModel selector = sender as IndexedButtonViewModel;

            if (selector != null)
            {
                int masterDaw = MasterDawValueViewModel.RealAsIntValue;
                // Pressing the current master's button requests noMasterDaw (clearing the master);
                // pressing any other button requests that button's index.
                MasterDawValueViewModel.RequestSetValue(masterDaw != selector.ButtonIndex ? selector.ButtonIndex : noMasterDaw);
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The loader carries the scope so that its methods can be passed to ForEach as method
            // groups.
            var loader = new ScopeLoader()
            {
                scope = assignerScope
            };

            Load();

            // Protocol setups load before port setups. Both take only NamePrefix from the incoming
            // scope and otherwise build their own scope.
            DawProtocolSetupVm.ForEach(loader.LoadProtocolSetup);
            PortToDawSetupVm.ForEach(loader.LoadPortSetup);

            // MasterDaw is bound with the incoming scope itself, without the "Protocol." or
            // "PortSetup." prefix.
            MasterDawValueViewModel.BuildAssignerControl(loader.scope, "MasterDaw");
        }

        private void AddProtocolSetupChild(
            KeyValuePair<int, DawControlProtocolSelectionViewModel> entry) => AddChildren(entry.Value);

        private void AddPortSetupChild(
            KeyValuePair<int, DawControlPortToDawSelectionViewModel> entry) => AddChildren(entry.Value);

        /// <summary>
        /// Whenever the master control's main colour changes, every selector is set to that colour.
        /// </summary>
        private void OnMasterDawMainColourChanged(object sender, EventArgs e) =>
            TransportMasterSelectors.ForEach(UpdateSelectorColour);

        private void UpdateSelectorColour(IndexedButtonViewModel selector) =>
            selector.Colour = MasterDawValueViewModel.MainColour;

        private sealed class ScopeLoader
        {
            public AssignerScope scope;

            internal void LoadProtocolSetup(KeyValuePair<int, DawControlProtocolSelectionViewModel> entry)
            {
                int regular = entry.Key;
                DawControlProtocolSelectionViewModel viewModel = entry.Value;
                // A fresh scope of DAW regularity for this DAW's number, index 0. The prefix is
                // the parent's prefix with "Protocol." appended.
                AssignerScope childScope = new AssignerScope
                {
                    Regularity = AssignerRegularity.Daw,
                    Regular = regular,
                    Index = 0,
                    NamePrefix = this.scope.NamePrefix + "Protocol."
                };
                viewModel.LoadInScope(childScope);
            }

            internal void LoadPortSetup(KeyValuePair<int, DawControlPortToDawSelectionViewModel> entry)
            {
                int regular = entry.Key;
                DawControlPortToDawSelectionViewModel viewModel = entry.Value;
                AssignerScope childScope = new AssignerScope
                {
                    Regularity = AssignerRegularity.PortSetup,
                    Regular = regular,
                    Index = 0,
                    NamePrefix = this.scope.NamePrefix + "PortSetup."
                };
                viewModel.LoadInScope(childScope);
                // PortNumber is assigned after LoadInScope, so until this line it holds the int
                // default 0. The port view model compares timecode values against it.
                viewModel.PortNumber = regular;
            }
        }
    }
}
