using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;
using System;

namespace PRIRORA.ViewModel.Dynamics
{
    /// <summary>
    /// A class intended to permit maintenance of <see cref="CompDynGraphCalc"/> by using 
    /// changes that occur <see cref="RealAssignerControlViewModel"/> instances as events which cause calls to be made 
    /// to methods on <see cref="CompDynGraphCalc"/> and so that the Transfer Characteristic Graph can be maintained in 
    /// a way that better fits with the MVVM pattern.
    /// </summary>
    public class CompDynGraphCalcUpdater
    {
        /// <summary>
        /// The ratio
        /// </summary>
        private RealAssignerControlViewModel m_ratio;
        /// <summary>
        /// The make-up gain
        /// </summary>
        private RealAssignerControlViewModel m_makeUpGain;
        /// <summary>
        /// The threshold
        /// </summary>
        private RealAssignerControlViewModel m_threshold;
        /// <summary>
        /// The knee
        /// </summary>
        private RealAssignerControlViewModel m_knee;
        /// <summary>
        /// A pointer to the instance that is out TC gaph instance.
        /// </summary>
        private readonly CompDynGraphCalc m_graphCalc;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompDynGraphCalcUpdater" /> class.
        /// </summary>
        /// <param name="graphCalc">
        /// the instance of <see cref="CompDynGraphCalc"/> that is to be used when 
        /// events occur on any of the <see cref="RealAssignerControlViewModel"/> instances which 
        /// represent Transfer Characteristic values, i.e. <see cref="RatioVM"/>, etc.
        /// </param>
        public CompDynGraphCalcUpdater(CompDynGraphCalc graphCalc)
        {
            // A null graphCalc is not rejected here and will fail on the first value change.
            m_graphCalc = graphCalc;
        }

        /// <summary>
        /// A pointer to the ratio view model
        /// </summary>
        public RealAssignerControlViewModel RatioVM
        {
            get { return m_ratio; }
            set
            {
                // The equality check avoids unsubscribing and resubscribing the same handler,
                // which would otherwise be harmless but wasteful.
                if (m_ratio == value)
                {
                    return;
                }

                if (m_ratio != null)
                {
                    // The old handler is detached before replacing, so a discarded view model no
                    // longer drives the graph.
                    m_ratio.Value.InputValueChanged -= OnValueChanged;
                }

                m_ratio = value;

                if (m_ratio == null)
                {
                    return;
                }

                // The view model's Value must be non-null when assigned, otherwise this line
                // throws.
                m_ratio.Value.InputValueChanged += OnValueChanged;
            }
        }

        /// <summary>
        /// A pointer to the make-up gain view model
        /// </summary>
        public RealAssignerControlViewModel MakeUpGainVM
        {
            get { return m_makeUpGain; }
            set
            {
                if (m_makeUpGain == value)
                {
                    return;
                }

                if (m_makeUpGain != null)
                {
                    m_makeUpGain.Value.InputValueChanged -= OnValueChanged;
                }

                m_makeUpGain = value;

                if (m_makeUpGain == null)
                {
                    return;
                }

                m_makeUpGain.Value.InputValueChanged += OnValueChanged;
            }
        }

        /// <summary>
        /// A pointer to the threshold view model
        /// </summary>
        public RealAssignerControlViewModel ThresholdVM
        {
            get { return m_threshold; }
            set
            {
                if (m_threshold == value)
                {
                    return;
                }

                if (m_threshold != null)
                {
                    m_threshold.Value.InputValueChanged -= OnValueChanged;
                }

                m_threshold = value;

                if (m_threshold == null)
                {
                    return;
                }

                m_threshold.Value.InputValueChanged += OnValueChanged;
            }
        }

        /// <summary>
        /// A pointer to the knee view model
        /// </summary>
        public RealAssignerControlViewModel KneeVM
        {
            get { return m_knee; }
            set
            {
                if (m_knee == value)
                {
                    return;
                }

                if (m_knee != null)
                {
                    m_knee.Value.InputValueChanged -= OnValueChanged;
                }

                m_knee = value;

                if (m_knee == null)
                {
                    return;
                }

                m_knee.Value.InputValueChanged += OnValueChanged;
            }
        }

        /// <summary>
        /// This method supports the events that can occur on the instances of <see cref="RealAssignerControlViewModel"/> associated with this instance 
        /// and provides an interface between these instances and the instance of <see cref="CompDynGraphCalc"/> being maintained by this instance.
        /// </summary>
        /// <param name="sender">Standard parameter to event delegates, the object that threw the event.</param>
        /// <param name="e">
        /// Standard parameter to event delegates, an instance of <see cref="EventArgs"/> reporting 
        /// the event.
        /// </param>
        private void OnValueChanged(object sender, EventArgs e)
        {
            // Any one change recomputes the graph from all four current values, and a missing view
            // model passes null.
            double? dB = RatioVM?.Value.InputValue;
            // A ratio below 1 is raised to 1, so 0.5 is drawn as 1:1, while a null ratio passes
            // through unchanged.
            if ((double?) dB < 1)
            {
                dB = 1d;
            }

            m_graphCalc.SetValues(
                dB,
                MakeUpGainVM?.Value.InputValue,
                ThresholdVM?.Value.InputValue,
                KneeVM?.Value.InputValue);
        }
    }
}
