using System;
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Whether the source a path listens to is routed from an offline device: the path's A/B source selection and
    /// record return, and the routed offline statuses of input A, input B and the record return (one per routed
    /// host, as 040's RoutedOfflineStatusServer sends them). 132's overview strips and 033's strip meters tell their
    /// signal meter when it changes.
    /// </summary>
    public class OfflineIoIndicationViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private bool offlineIoIndication;

        public OfflineIoIndicationViewModel()
        {
            AddChildren(
                SourceABSelect = new GenericEnumValueNameAssignerControlViewModel(),
                RecordReturnActive = new LedAssignerControlViewModel(),
                InputA = new BoolListAssignerControlViewModel(),
                InputB = new BoolListAssignerControlViewModel(),
                RecordReturn = new BoolListAssignerControlViewModel());

            SourceABSelect.ValueNameChanged += (sender, e) => Update();
            SourceABSelect.ValidValueNamesChanged += (sender, e) => Update();
            RecordReturnActive.BoolStateChanged += (sender, e) => Update();
            InputA.BoolListDisplayListChanged += (sender, e) => Update();
            InputB.BoolListDisplayListChanged += (sender, e) => Update();
            RecordReturn.BoolListDisplayListChanged += (sender, e) => Update();
        }

        /// <summary>The path's input source: the first of its values is A, the second B.</summary>
        public GenericEnumValueNameAssignerControlViewModel SourceABSelect { get; }
        public LedAssignerControlViewModel RecordReturnActive { get; }
        public BoolListAssignerControlViewModel InputA { get; }
        public BoolListAssignerControlViewModel InputB { get; }
        public BoolListAssignerControlViewModel RecordReturn { get; }

        /// <summary>
        /// True when a host routed to the source in use is offline: the record return while it is active, else input
        /// B when B is selected, else input A.
        /// </summary>
        public bool OfflineIoIndication
        {
            get => offlineIoIndication;
            private set
            {
                if (value == offlineIoIndication)
                {
                    return;
                }

                offlineIoIndication = value;
                OnPropertyChanged(nameof(OfflineIoIndication));
                OfflineIoIndicationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler OfflineIoIndicationChanged;

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.Extend("RoutedOfflineStatus.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { SourceABSelect, "SourceABSelect" },
                { RecordReturnActive, "RecordReturnActive" },
                { InputA, "InputA" },
                { InputB, "InputB" },
                { RecordReturn, "RecordReturn" },
            });
        }

        private void Update()
        {
            BoolListAssignerControlViewModel source;
            if (RecordReturnActive.BoolLedState)
            {
                source = RecordReturn;
            }
            else if (SourceABSelect.ValueName != null && SourceABSelect.ValidValueNames.IndexOf(SourceABSelect.ValueName) == 1)
            {
                source = InputB;
            }
            else
            {
                source = InputA;
            }

            OfflineIoIndication = source.BoolListDisplayList != null && source.BoolListDisplayList.Contains(true);
        }
    }
}
