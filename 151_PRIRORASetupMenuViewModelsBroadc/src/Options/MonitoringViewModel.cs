/*
 * Builds the monitor options for two outputs, each with 12 main legs, 2 alt legs and a per-output
 * settings model, plus nine LED switches. The constructor registers all of these as children and
 * starts every leg disabled and unlabelled. LoadInScope works under a "Monitor." scope: it loads
 * the children, binds the switches by name and creates two event controls. Label lists from those
 * event controls are stored in mainLegNames and altLegNames. Each stored list then enables and
 * names legs by position, and is applied again whenever DualMode changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class MonitoringViewModel : ContainerViewModel,ILoadsInAssignerScope
    {
        /// <summary>
        /// Both arrays are filled by loops bounded by MonitorOutputCount, so their sizes must stay
        /// equal to it (all are 2).
        /// </summary>
        private readonly ObservableCollection<MonitorOutputLegSettingsViewModel>[] mainLegs =
            new ObservableCollection<MonitorOutputLegSettingsViewModel>[MainMonitorOutputCount];
        private readonly ObservableCollection<MonitorOutputLegSettingsViewModel>[] altLegs =
            new ObservableCollection<MonitorOutputLegSettingsViewModel>[AltMonitorOutputCount];

        /// <summary>
        /// Null until the first label list arrives; null makes every leg of that kind disabled.
        /// </summary>
        private List<string> mainLegNames;
        private List<string> altLegNames;

        private readonly MonitorOutputSettingsViewModel[] outputSettings =
            new MonitorOutputSettingsViewModel[MonitorOutputCount];

        /// <summary>
        /// Besides sizing altLegs, this also sets how many legs each alt collection holds.
        /// </summary>
        private const int AltMonitorOutputCount = 2;

        private const int MainMonitorOutputCount = 2;

        private const int MainLegCount = 12;

        private const int MonitorOutputCount = 2;

        public MonitoringViewModel()
        {
            for (var n = 0; n < MonitorOutputCount; n++)
            {
                mainLegs[n] = new ObservableCollection<MonitorOutputLegSettingsViewModel>();
                for (var j = 0; j < MainLegCount; j++)
                {
                    // Each leg gets a name prefix and a display label; for n = 0 and j = 3 these
                    // are "Main0.Leg3." and "1".
                    mainLegs[n].Add(new MonitorOutputLegSettingsViewModel("Main" + n + ".Leg" + j + ".", (n + 1).ToString()));
                }
            }

            for (var n = 0; n < MonitorOutputCount; n++)
            {
                altLegs[n] = new ObservableCollection<MonitorOutputLegSettingsViewModel>();
                for (var k = 0; k < AltMonitorOutputCount; k++)
                {
                    // For n = 1 and k = 0 these are "Alt1.Leg0." and "Alt 2".
                    altLegs[n].Add(new MonitorOutputLegSettingsViewModel("Alt" + n + ".Leg" + k + ".", "Alt " + (n + 1)));
                }
            }

            for(var n = 0; n < MonitorOutputCount; n++)
            {
                // Output n gets the main and alt collections with the same index, and the
                // one-based number n + 1.
                OutputSettings[n] = new MonitorOutputSettingsViewModel(mainLegs[n], altLegs[n],n+1);
            }

            // The leg collections themselves are registered as children, main ones first, before
            // the per-output settings.
            foreach (var child in mainLegs.Concat(altLegs))
            {
                AddChildren(child);
            }

            foreach (var child in OutputSettings)
            {
                AddChildren(child);
            }

            AddChildren(DualMode = new LedSwitchAssignerControlViewModel(),
                SelectMonitorSection1 = new LedSwitchAssignerControlViewModel(),
                SelectMonitorSection2 = new LedSwitchAssignerControlViewModel(),
                
                InsertBEnable = new LedSwitchAssignerControlViewModel(),
                CalibrateEnable = new LedSwitchAssignerControlViewModel(),
                CalibrateSumModeEnable = new LedSwitchAssignerControlViewModel(),
                
                SoloCancelInsertA = new LedSwitchAssignerControlViewModel(),
                SoloCancelInsertB = new LedSwitchAssignerControlViewModel(),
                SoloCancelInsertAlt = new LedSwitchAssignerControlViewModel());

            // With null names, every leg of both kinds starts with no label suffix and disabled
            // until labels are received.
            SetMainOutputs(mainLegs, null);
            SetAltOutputs(altLegs, null);

            // A DualMode change re-applies the most recently received name lists; it does not
            // fetch new ones.
            DualMode.BoolLedStateChanged += DualMode_BoolLedStateChanged;

            RefreshNames();
        }

        public MonitorOutputSettingsViewModel[] OutputSettings
        {
            get { return outputSettings; }
        }

        public LedSwitchAssignerControlViewModel SelectMonitorSection1 { get; private set; }
        public LedSwitchAssignerControlViewModel SelectMonitorSection2 { get; private set; }

        public LedSwitchAssignerControlViewModel DualMode { get; private set; }
        
        public LedSwitchAssignerControlViewModel InsertBEnable { get; private set; }
        public LedSwitchAssignerControlViewModel CalibrateEnable { get; private set; }
        public LedSwitchAssignerControlViewModel CalibrateSumModeEnable { get; private set; }
        
        public LedSwitchAssignerControlViewModel SoloCancelInsertA { get; private set; }
        public LedSwitchAssignerControlViewModel SoloCancelInsertB { get; private set; }
        public LedSwitchAssignerControlViewModel SoloCancelInsertAlt { get; private set; }

        private void DualMode_BoolLedStateChanged(object sender, EventArgs e)
        {
            RefreshNames();
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Everything bound below is resolved against this extended scope, not the scope passed
            // in.
            var monitorScope = assignerScope.Extend("Monitor.");
            LoadAllScopedChildren(monitorScope);

            // Maps each switch to its name within the monitor scope.
            monitorScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        {DualMode, "DualMode"},
                        {SelectMonitorSection1, "SelectSection1"},
                        {SelectMonitorSection2, "SelectSection2"},
                        {InsertBEnable, "InsertBEnable"},
                        {CalibrateEnable, "CalibrateEnable"},
                        {CalibrateSumModeEnable, "CalibrateSumModeEnable"},
			            {SoloCancelInsertA, "SoloCancelInsert.A"},
			            {SoloCancelInsertB, "SoloCancelInsert.B"},
			            {SoloCancelInsertAlt, "SoloCancelInsert.Alt"}
                    });

            // Uses the monitor scope's name prefix, regularity, regular flag and index. The
            // control is not stored; it is reached only through its DisplayChanged handler.
            var mainFormatComponentLabelsAssigner = new EventAssignerControl(
                monitorScope.NamePrefix + "MainFormatComponentLabels", monitorScope.Regularity,
                monitorScope.Regular, monitorScope.Index);
            mainFormatComponentLabelsAssigner.DisplayChanged +=
                MainFormatComponentLabelsAssignerDisplayChanged;

            var altFormatComponentLabelsAssigner = new EventAssignerControl(
                monitorScope.NamePrefix + "AltFormatComponentLabels", monitorScope.Regularity,
                monitorScope.Regular, monitorScope.Index);
            altFormatComponentLabelsAssigner.DisplayChanged +=
                AltFormatComponentLabelsAssignerDisplayChanged;
        }

        /// <summary>
        /// Only StringListValueEventArgs is acted on. Any other value type is ignored, and the
        /// previous main names stay in effect.
        /// </summary>
        private void MainFormatComponentLabelsAssignerDisplayChanged(object sender, ValueEventArgs e)
        {
            var stringListValue = e as StringListValueEventArgs;
            if (stringListValue != null)
            {
                // The received list is kept as is and reused on later refreshes.
                mainLegNames = stringListValue.StringListValue;
                RefreshSummingMixLegNames();
            }
        }

        /// <summary>
        /// Same handling as the main handler, but for alt labels, which update only the alt legs.
        /// </summary>
        private void AltFormatComponentLabelsAssignerDisplayChanged(object sender, ValueEventArgs e)
        {
            var stringListValue = e as StringListValueEventArgs;
            if (stringListValue != null)
            {
                altLegNames = stringListValue.StringListValue;
                RefreshCuePlaybackLegNames();
            }
        }

        private void RefreshSummingMixLegNames()
        {
            SetMainOutputs(mainLegs, mainLegNames);
        }

        private void RefreshCuePlaybackLegNames()
        {
            SetAltOutputs(altLegs, altLegNames);
        }

        /// <summary>
        /// Both kinds of leg are refreshed, each from its own stored list.
        /// </summary>
        private void RefreshNames()
        {
            RefreshSummingMixLegNames();
            RefreshCuePlaybackLegNames();
        }

        /// <summary>
        /// The same name list is applied to every output's collection. Leg i takes names[i] and is
        /// enabled if that entry exists; otherwise it is cleared and disabled. With 6 names, legs
        /// 0–5 of each output are named and enabled, and legs 6–11 are disabled. Names beyond the
        /// collection size are ignored.
        /// </summary>
        private void SetMainOutputs(ObservableCollection<MonitorOutputLegSettingsViewModel>[] broadcastLegCollections,
            IList<string> names)
        {
            foreach (var legCollection in broadcastLegCollections)
            {
                for(var i = 0; i < legCollection.Count; i++)
                {
                    if(names != null && i < names.Count)
                    {
                        legCollection[i].SetLabelSuffix(names[i]);
                        legCollection[i].Enabled = true;
                    }
                    else
                    {
                        legCollection[i].SetLabelSuffix(null);
                        legCollection[i].Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same positional rule as SetMainOutputs, applied to the alt collections. A
        /// one-entry list enables and names only leg 0 of each alt collection and disables leg 1.
        /// </summary>
        private void SetAltOutputs(ObservableCollection<MonitorOutputLegSettingsViewModel>[] broadcastLegCollections,
            IList<string> names)
        {
            foreach (var legCollection in broadcastLegCollections)
            {
                for (var i = 0; i < legCollection.Count; i++)
                {
                    if (names != null && i < names.Count)
                    {
                        legCollection[i].SetLabelSuffix(names[i]);
                        legCollection[i].Enabled = true;
                    }
                    else
                    {
                        legCollection[i].SetLabelSuffix(null);
                        legCollection[i].Enabled = false;
                    }
                }
            }
        }
    }
}
