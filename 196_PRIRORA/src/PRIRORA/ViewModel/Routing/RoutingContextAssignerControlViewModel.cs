using System;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.NetworkClient;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.AssignerLib;

namespace PRIRORA.ViewModel.Routing
{
    /// <summary>
    /// Routes routing context to an IControlModifier via an IAssigner.
    /// </summary>
    public class RoutingContextAssignerControlViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Starts as Invalid, which keeps Enabled false until a point is assigned.
        /// </summary>
        private IoRoutingPoint routingPoint = IoRoutingPoint.Invalid;
        private readonly RegularityDisplayNumberViewModel regularityAndDisplayNumber =
            new RegularityDisplayNumberViewModel();
        private RoutingSubject subject;

        /// <summary>
        /// Initializes a new instance of the RoutingContextAssignerControlViewModel class.
        /// </summary>
        public RoutingContextAssignerControlViewModel()
        {
            // Any change to regularity, regular value or index rebuilds the subject and sends it
            // to the control again.
            regularityAndDisplayNumber.ArgumentsChanged +=
                OnArgumentsChanged;
        }

        /// <summary>
        /// Gets or sets the routing point to control.
        /// </summary>
        public IoRoutingPoint RoutingPoint
        {
            get
            {
                return routingPoint;
            }

            set
            {
                if (routingPoint.Equals(value))
                {
                    // No change
                    return;
                }

                routingPoint = value;
                OnPropertyChanged("RoutingPoint");
                // A changed point means a new subject, so the control must be updated.
                UpdateSubject();
            }
        }

        /// <summary>
        /// Gets whether or not the view model is valid.
        /// </summary>
        internal bool Enabled
        {
            get
            {
                // Copying the field once keeps all three checks on the same subject.
                var s = subject;
                if (s == null ||
                    s.Regularity == AssignerRegularity.Text ||
                    !regularityAndDisplayNumber.ValidateDisplayNumber(s.DisplayNumber))
                {
                    return false;
                }

                var defaultRoutingPoint = IoRoutingPoint.Invalid;
                if (defaultRoutingPoint.Equals(RoutingPoint))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Sets the Regularity about which routing should be applied.
        /// </summary>
        /// <param name="regularityAndDisplayNumber">Regularity and DisplayNumber</param>
        /// <param name="index">The index of the Regularity</param>
        public void SetContext(RegularityRegularValueEventArgs regularityAndDisplayNumber, int index)
        {
            // The event args hold the regularity and regular value; the index is passed
            // separately.
            this.regularityAndDisplayNumber.SetArguments(
                regularityAndDisplayNumber.Regularity,
                regularityAndDisplayNumber.Regular,
                index);
        }

        /// <summary>
        /// Builds the Subject and sends it to the configuration.
        /// </summary>
        private void UpdateSubject()
        {
            // The subject is rebuilt every time, even when it is not sent, so Enabled judges the
            // current values.
            subject = new RoutingSubject(
                regularityAndDisplayNumber.Regularity,
                regularityAndDisplayNumber.DisplayNumber,
                regularityAndDisplayNumber.Index,
                RoutingPoint);

            // TruePeakMeter subjects are never routed, even when Enabled is true.
            if (Enabled && IsRoutableRegularity(regularityAndDisplayNumber.Regularity))
            {
                var subjectCollection = new SubjectCollection(
                    subject,
                    RoutingPoint.IoStyle,
                    0,
                    GroupingMode.BySubjectId);

                SendToControl(new RoutingConfigValueEventArgs
                {
                    Subjects = subjectCollection
                });
            }
            else
            {
                // Empty args tell the control there is nothing to route, so it does not keep a
                // stale subject.
                SendToControl(new RoutingConfigValueEventArgs());
            }
        }

        /// <summary>
        /// Sends an event to the configuration.
        /// </summary>
        private void SendToControl(ValueEventArgs args)
        {
            // With no control attached, the update is dropped and is not queued.
            var control = EventAssignerControl;
            if (control != null)
            {
                control.Send(args);
            }
        }

        /// <summary>
        /// Forces a new routing configuration to be generated when the regularity changes.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        private void OnArgumentsChanged(object sender, EventArgs e)
        {
            UpdateSubject();
        }

        private static bool IsRoutableRegularity(AssignerRegularity regularity)
        {
            return
                !regularity.Equals(AssignerRegularity.TruePeakMeter);
        }
    }
}
