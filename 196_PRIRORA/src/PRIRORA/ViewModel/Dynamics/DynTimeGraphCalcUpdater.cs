using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Dynamics
{
    /// <summary>
    /// A class intended to permit maintenance of <see cref="DynTimeGraphCalc"/> by using 
    /// changes that occur <see cref="RealAssignerControlViewModel"/> instances as events which cause calls to be made 
    /// to methods on <see cref="DynTimeGraphCalc"/> and so that the Transfer Characteristic Graph can be maintained in 
    /// a way that better fits with the MVVM pattern.
    /// </summary>
    public class DynTimeGraphCalcUpdater
    {
        /// <summary>
        /// The attack time
        /// </summary>
        private RealAssignerControlViewModel m_attackTime;
        /// <summary>
        /// The hold time
        /// </summary>
        private RealAssignerControlViewModel m_holdTime;
        /// <summary>
        /// The release time
        /// </summary>
        private RealAssignerControlViewModel m_releaseTime;
        /// <summary>
        /// A pointer to the instance that is out TC gaph instance.
        /// </summary>
        private readonly DynTimeGraphCalc m_graphCalc;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynTimeGraphCalcUpdater" /> class.
        /// </summary>
        /// <param name="graphCalc">
        /// the instance of <see cref="DynTimeGraphCalc"/> that is to be used when 
        /// events occur on any of the <see cref="RealAssignerControlViewModel"/> instances which 
        /// represent Transfer Characteristic values, i.e. <see cref="AttackTimeVM"/>, etc.
        /// </param>
        public DynTimeGraphCalcUpdater(DynTimeGraphCalc graphCalc)
        {
            m_graphCalc = graphCalc;
        }

        /// <summary>
        /// A pointer to the attack time view model
        /// </summary>
        public RealAssignerControlViewModel AttackTimeVM
        {
            get { return m_attackTime; }
            set
            {
                if (m_attackTime == value)
                {
                    return;
                }

                // Unlike the transfer updater, handlers on a replaced view model are never
                // detached, so the old one keeps updating the graph.
                m_attackTime = value;

                if (m_attackTime == null)
                {
                    return;
                }

                RealValueViewModel attackTime = m_attackTime.Value;

                // Each parameter passes only its own slot, leaving the other two null.
                attackTime.MaximumChanged += ((sender, args) =>
                                       m_graphCalc.SetMaxTimes(attackTime.Maximum, null, null));

                // The lambda captures this Value instance, so it keeps reporting that instance
                // even after the property is reassigned.
                attackTime.InputValueChanged += ((sender, args) =>
                                             m_graphCalc.SetTimes(attackTime.InputValue, null, null));
            }
        }

        /// <summary>
        /// A pointer to the hold time view model
        /// </summary>
        public RealAssignerControlViewModel HoldTimeVM
        {
            get { return m_holdTime; }
            set
            {
                if (m_holdTime == value)
                {
                    return;
                }

                m_holdTime = value;

                if (m_holdTime == null)
                {
                    return;
                }

                RealValueViewModel holdTime = m_holdTime.Value;

                // Only the hold slot is set, and null is passed for attack and release.
                holdTime.MaximumChanged += ((sender, args) =>
                                       m_graphCalc.SetMaxTimes(null, holdTime.Maximum, null));

                holdTime.InputValueChanged += ((sender, args) =>
                                             m_graphCalc.SetTimes(null, holdTime.InputValue, null));
            }
        }

        /// <summary>
        /// A pointer to the release time view model
        /// </summary>
        public RealAssignerControlViewModel ReleaseTimeVM
        {
            get { return m_releaseTime; }
            set
            {
                if (m_releaseTime == value)
                {
                    return;
                }

                m_releaseTime = value;

                if (m_releaseTime == null)
                {
                    return;
                }

                RealValueViewModel releaseTime = m_releaseTime.Value;

                // Only the release slot is set, and null is passed for attack and hold.
                releaseTime.MaximumChanged += ((sender, args) =>
                                       m_graphCalc.SetMaxTimes(null, null, releaseTime.Maximum));

                releaseTime.InputValueChanged += ((sender, args) =>
                                             m_graphCalc.SetTimes(null, null, releaseTime.InputValue));
            }
        }
    }
}
