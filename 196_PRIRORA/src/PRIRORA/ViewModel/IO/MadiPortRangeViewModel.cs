/*
 * Abstract base view model for a numbered range of MADI ports; derived types supply the text of
 * Classification. It owns a label child and a value-display child. DisplayName is recomputed from
 * the classification and the label whenever the label's value or validity changes, or the model's
 * current item changes. Derived types can also build their ports as numbered pairs. Load binds
 * both children to assigner controls scoped by regularity and number, and Dispose unhooks the
 * event handlers and drops the child references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.SystemCapabilities;
using PRIRORA.UIFramework;
namespace PRIRORA.ViewModel.IO
{
    public abstract class MadiPortRangeViewModel : ContainerViewModel
    {
        private string m_displayName;
        private readonly Func<string> m_customDisplayNameFunc;
        private readonly AssignerRegularity m_regularity;
        private readonly int m_number;

        public abstract string Classification { get; }

        protected MadiPortRangeViewModel(short number, AssignerRegularity regularity, Func<string> customDisplayNameFunc = null)
        {
            m_displayName = string.Empty;
            m_regularity = regularity;
            m_number = number;
            // With no custom function, GroupedDisplayName simply returns DisplayName.
            m_customDisplayNameFunc = customDisplayNameFunc ?? new Func<string>(InternalGetGroupedDisplayName);

            AddChildren(Name = new LabelDisplayViewModel(), SelectedValueDisplayString = new ValueDisplayStringViewModel());

            Name.OutputValidityChanged += InternalName_OutputValidityChanged;
            Name.ValueChanged += InternalName_ValueChanged;
            // This handler on the shared singleton must be removed in Dispose, or the singleton's
            // event keeps this instance reachable and it keeps refreshing.
            ModelViewModel.Instance.CurrentChanged += InstanceCurrentChanged;

            // Runs after the children exist, so DisplayName reflects the label from the start
            // instead of staying the empty string set above.
            RefreshDisplayName();
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Number
        {
            get { return m_number; }
        }

        public LabelDisplayViewModel Name { get; private set; }

        public string DisplayName
        {
            get
            {
                // The field starts as the empty string and the setter rejects null, so a null here
                // means the rule was broken elsewhere.
                PriroraAssert.Assert(m_displayName != null);
                return m_displayName;
            }
            protected set
            {
                PriroraAssert.Assert(value != null);
                // Skips the property-change notification when the refreshed name is the same, so
                // refreshes that change nothing stay quiet.
                if (m_displayName == value)
                    return;
                m_displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public string GroupedDisplayName
        {
            get { return m_customDisplayNameFunc.Invoke(); }
        }

        public ValueDisplayStringViewModel SelectedValueDisplayString { get; private set; }

        public ReadOnlyCollection<PortPairViewModel> PortPairs { get; private set; }

        /// <summary>
        /// Yields each pair's first port and then its second, in pair order. The sequence is empty
        /// before BuildRedundantPortPairs runs and after Dispose clears PortPairs.
        /// </summary>
        public IEnumerable<DeviceBulkIOPortViewModel> BulkIOPorts
        {
            get
            {
                var pairs = PortPairs;
                if (pairs == null)
                    yield break;
                foreach (var pair in pairs)
                {
                    yield return pair.FirstPort;
                    yield return pair.SecondPort;
                }
            }
        }

        /// <summary>
        /// Call at most once with an even count. For example, 8 ports gives 4 pairs numbered 1 to
        /// 4, and each pair creates its ports through the BuildPort factory.
        /// </summary>
        protected void BuildRedundantPortPairs(int totalPortCount)
        {
            PriroraAssert.Assert((totalPortCount % 2) == 0);
            PriroraAssert.Assert(PortPairs == null);
            int pairCount = totalPortCount / 2;
            PortPairViewModel[] items = Enumerable.Range(1, pairCount).Select(i => new PortPairViewModel(this, i, BuildPort)).ToArray();
            PortPairs = new ReadOnlyCollection<PortPairViewModel>(items);
            AddChildren(PortPairs);
        }

        /// <summary>
        /// Derived types can override this factory. The default stores numberOnCard both in the
        /// constructor and as PortNumber.
        /// </summary>
        protected virtual DeviceBulkIOPortViewModel BuildPort(short numberOnCard)
        {
            var port = new DeviceBulkIOPortViewModel(this, numberOnCard);
            port.PortNumber = numberOnCard;
            return port;
        }

        private void InternalName_OutputValidityChanged(object sender, EventArgs e)
        {
            RefreshDisplayName();
        }
        
        private void InternalName_ValueChanged(object sender, EventArgs e)
        {
            RefreshDisplayName();
        }
        

        private void InstanceCurrentChanged(object sender, EventArgs eventArgs)
        {
            RefreshDisplayName();
        }

        /// <summary>
        /// For example, a classification "MADI" with label "A" gives "MADI A". A null or empty
        /// label leaves the classification alone.
        /// </summary>
        protected virtual string BuildDisplayName(string label)
        {
            var ret = Classification;
            if (!string.IsNullOrEmpty(label))
                ret += " " + label;
            return ret;
        }

        /// <summary>
        /// Returns null when the label has been disposed or its output is not Valid, so an invalid
        /// label never appears in DisplayName.
        /// </summary>
        protected string GetLabel()
        {
            var label = Name;
            return label == null || label.OutputValid != OutputValidity.Valid
                ? null
                : label.Value;
        }

        protected void RefreshDisplayName()
        {
            DisplayName = BuildDisplayName(GetLabel());
        }

        [SuppressMessage("Microsoft.Globalization", "CA1311:SpecifyCultureInfo",
            Justification =
                "Although this looks like a string formatting bug, it is actually a correct use of the method. IO Ports are 1-indexed for the user.")]
        public override void Load()
        {
            base.Load();

            // The scope identifies controls by this range's regularity and number, and each child
            // is bound under its control key.
            using (var scope = new AssignerScope {Regularity = Regularity, Regular = Number})
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {Name, "CardName"},
                    {SelectedValueDisplayString, "ParamDisplay"}
                });
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "User interface bindings are tricky things.")]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base disposal runs even if unhooking the handlers
            // throws.
            try
            {
                if (disposing)
                {
                    ModelViewModel.Instance.CurrentChanged -= InstanceCurrentChanged;

                    LabelDisplayViewModel label = Name;
                    if (label != null)
                    {
                        label.OutputValidityChanged -= InternalName_OutputValidityChanged;
                        label.ValueChanged -= InternalName_ValueChanged;
                    }

                    // Once these are cleared, GetLabel returns null and BulkIOPorts yields
                    // nothing, so a late refresh shows only the classification.
                    Name = null;
                    SelectedValueDisplayString = null;
                    PortPairs = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private string InternalGetGroupedDisplayName()
        {
            return DisplayName;
        }
    }
}
