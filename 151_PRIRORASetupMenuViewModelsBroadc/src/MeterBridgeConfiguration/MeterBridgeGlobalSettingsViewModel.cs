/*
 * Holds the setup section of the meter bridge: two LED switch controls, for showing screen numbers
 * and deleting the hardware configuration, plus a screen index editor. Each Load builds its
 * controls in a single-instance assigner scope with regular and index 0 and then assigns them to
 * fixed network functions. The index editor keeps one text entry per multiple-instance slot and,
 * on Apply, sends the leading run of nonzero parsed numbers to the remap function before setting
 * every entry back to "0".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class MeterBridgeGlobalSettingsViewModel : ContainerViewModel, IProvidesMeterBridgeSettings, IProvidesMeterBridgeSection
    {
        public MeterBridgeGlobalSettingsViewModel()
        {
            AddChildren(new ViewModel[]
            {
                ShowScreenNumbers = new LedSwitchAssignerControlViewModel(),
                DeleteHardwareConfiguration = new LedSwitchAssignerControlViewModel(),
                ScreenIndeces = new ScreenIndecesViewModel(),
            });
        }

        public string Title => "Setup";
        public LedSwitchAssignerControlViewModel ShowScreenNumbers { get; }
        public ScreenIndecesViewModel ScreenIndeces { get; }

        public LedSwitchAssignerControlViewModel DeleteHardwareConfiguration { get; }

        /// <summary>
        /// Both controls are built while the scope is open and bound to their functions after it
        /// closes; base.Load() is called only after that.
        /// </summary>
        public override void Load()
        {
            using (var assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.SingleInstance,
                Regular = 0,
                Index = 0,
            })
            {
                ShowScreenNumbers.BuildAssignerControl(assignerScope, "ShowScreenNumber");
                DeleteHardwareConfiguration.BuildAssignerControl(assignerScope, "DeleteHardwareConfig");
            }

            ShowScreenNumbers.AssignControlToFunction(new NetworkFunctionId(
                new FunctionId("ShowScreenIndexFunction", AssignerRegularity.SingleInstance, 0, 0),
                AssignerFunctionLocation.NetworkDatabase));

            DeleteHardwareConfiguration.AssignControlToFunction(new NetworkFunctionId(
                new FunctionId("DeleteMeterBridgeHardwareConfig", AssignerRegularity.SingleInstance, 0, 0),
                AssignerFunctionLocation.NetworkDatabase));

            base.Load();
        }

        /// <summary>
        /// Triggers the delete function as a press of the LED switch, through its press-only
        /// command with a null parameter.
        /// </summary>
        public void DeleteHardwareConfig()
        {
            DeleteHardwareConfiguration.ActualPressOnlyCommand.Execute(null);
        }
    }

    public class ScreenIndecesViewModel : ContainerViewModel
    {
        private ObservableCollection<StringViewModel> m_indeces;
        private IntListViewModel m_screenIndeces;

        private readonly SeverityTraceSource m_trace = new SeverityTraceSource("ScreenIndecesViewModel");

        /// <summary>
        /// The number of text entries equals the maximum that AssignerRegularityHelper returns for
        /// multiple-instance regularity.
        /// </summary>
        private readonly int m_numberOfSlots = AssignerRegularityHelper.Max(AssignerRegularity.MultipleInstance);

        public ScreenIndecesViewModel()
        {
            AddChildren(new ViewModel[] { ScreenIndeces = new IntListViewModel() });
            Indeces = new ObservableCollection<StringViewModel>(Enumerable.Range(1, m_numberOfSlots).Select(i => new StringViewModel()));

            ResetIndeces();
        }

        public IntListViewModel ScreenIndeces { get => m_screenIndeces; private set => m_screenIndeces = value; }
        public ObservableCollection<StringViewModel> Indeces { get => m_indeces; set => m_indeces = value; }

        public override void Load()
        {
            using (var assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.SingleInstance,
                Regular = 0,
                Index = 0,
            })
            {
                ScreenIndeces.BuildAssignerControl(assignerScope, "ScreenIndeces");
            }

            ScreenIndeces.AssignControlToFunction(new NetworkFunctionId(
                new FunctionId("MeterBridgeRemapFunction", AssignerRegularity.SingleInstance, 0, 0),
                AssignerFunctionLocation.NetworkDatabase));
        }

        /// <summary>
        /// Entries that do not parse are skipped rather than ending the list, while the first
        /// parsed 0 ends it. Example: entries "3", "x", "5", "0", "2" parse to 3, 5, 0, 2 and send
        /// 3, 5.
        /// </summary>
        public void Apply()
        {
            var values = new List<int>();
            foreach(var viewModel in Indeces)
            {
                if (int.TryParse(viewModel.Value, out int index))
                {
                    values.Add(index);
                }
            }

            var indeces = values.TakeWhile(i => i != 0).ToList();


            m_trace.TraceEvent(TraceEventType.Information, 0, "Sending values to function: {0}", string.Join(", ", indeces));
            ScreenIndeces.RequestSetValue(indeces);
            // Every entry returns to "0" after each send, so an Apply with no new input sends an
            // empty list.
            ResetIndeces();
        }

        private void ResetIndeces()
        {
            Indeces.ForEach(i => i.Value = "0");
        }
    }
}
