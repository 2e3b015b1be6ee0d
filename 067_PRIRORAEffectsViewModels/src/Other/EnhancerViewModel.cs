/*
 * Builds the view model for an enhancer effect. It holds eight real-valued assigner controls:
 * input gain, output gain, and cut-off, drive and amount for a low and a high band. It can also
 * hold one label display view model per control. The constructor creates the controls, stores them
 * through private setters and registers them as children in two batches, the second only when the
 * label flag is set. LoadInScope later hands each control to an AssignerScope with a string key,
 * and builds the label entries only under the same flag. The flag is read-only and the properties
 * are set only in the constructor, so both methods see the same set of controls.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    /// <summary>
    /// View model for the Enhancer effect
    /// </summary>
    public class EnhancerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Always reports the Enhancer rack type, whatever the constructor argument or the state of
        /// the controls.
        /// </summary>
        public PRIRORA.NetworkTypes.EffectsRackType EffectType { get { return PRIRORA.NetworkTypes.EffectsRackType.Enhancer; } }

        /// <summary>
        /// makeLabelViewModel defaults to false, and in that case all eight display properties stay
        /// null for the object's life.
        /// </summary>
        public EnhancerViewModel(bool makeLabelViewModel = false)
        {
            // The flag is stored before any children are built because both the branch below and
            // LoadInScope read it. Making it readonly keeps the two in agreement.
            MakeLabelViewModel = makeLabelViewModel;

            // Each element assigns its property and supplies the array entry in one expression,
            // since an assignment evaluates to the assigned value. Every property is therefore set
            // before AddChildren receives the array.
            AddChildren(new ViewModel[]
            {
                InputGain = new SelectableRealAssignerControlData(),
                LfCutOff = new SelectableRealAssignerControlData(),
                LfDrive = new SelectableRealAssignerControlData(),
                LfAmount = new SelectableRealAssignerControlData(),
                HfCutOff = new SelectableRealAssignerControlData(),
                HfDrive = new SelectableRealAssignerControlData(),
                HfAmount = new SelectableRealAssignerControlData(),
                OutputGain = new SelectableRealAssignerControlData(),
            });

            if (MakeLabelViewModel)
            {
                // The display batch goes to AddChildren in a second call after the controls batch,
                // listing the displays in the same order as their controls.
                AddChildren(new ViewModel[]
                {
                    InputGainDisplay = new LabelDisplayViewModel(),
                    LfCutOffDisplay = new LabelDisplayViewModel(),
                    LfDriveDisplay = new LabelDisplayViewModel(),
                    LfAmountDisplay = new LabelDisplayViewModel(),
                    HfCutOffDisplay = new LabelDisplayViewModel(),
                    HfDriveDisplay = new LabelDisplayViewModel(),
                    HfAmountDisplay = new LabelDisplayViewModel(),
                    OutputGainDisplay = new LabelDisplayViewModel(),
                });
            }
        }

        /// <summary>
        /// Set only from the constructor. The private setter keeps outside code from replacing a
        /// control after it has been added as a child.
        /// </summary>
        public SelectableRealAssignerControlData InputGain
        {
            get { return m_InputGain; }
            private set
            {
                m_InputGain = value;
            }
        }

        public SelectableRealAssignerControlData LfCutOff
        {
            get { return m_LfCutOff; }
            private set
            {
                m_LfCutOff = value;
            }
        }

        public SelectableRealAssignerControlData LfDrive
        {
            get { return m_LfDrive; }
            private set
            {
                m_LfDrive = value;
            }
        }

        public SelectableRealAssignerControlData LfAmount
        {
            get { return m_LfAmount; }
            private set
            {
                m_LfAmount = value;
            }
        }

        public SelectableRealAssignerControlData HfCutOff
        {
            get { return m_HfCutOff; }
            private set
            {
                m_HfCutOff = value;
            }
        }

        public SelectableRealAssignerControlData HfDrive
        {
            get { return m_HfDrive; }
            private set
            {
                m_HfDrive = value;
            }
        }

        public SelectableRealAssignerControlData HfAmount
        {
            get { return m_HfAmount; }
            private set
            {
                m_HfAmount = value;
            }
        }

        public SelectableRealAssignerControlData OutputGain
        {
            get { return m_OutputGain; }
            private set
            {
                m_OutputGain = value;
            }
        }

        /// <summary>
        /// Null unless the object was constructed with makeLabelViewModel set to true. The same
        /// holds for the other seven display properties.
        /// </summary>
        public LabelDisplayViewModel InputGainDisplay
        {
            get { return m_InputGainDisplay; }
            private set
            {
                m_InputGainDisplay = value;
            }
        }

        public LabelDisplayViewModel LfCutOffDisplay
        {
            get { return m_LfCutOffDisplay; }
            private set
            {
                m_LfCutOffDisplay = value;
            }
        }

        public LabelDisplayViewModel LfDriveDisplay
        {
            get { return m_LfDriveDisplay; }
            private set
            {
                m_LfDriveDisplay = value;
            }
        }

        public LabelDisplayViewModel LfAmountDisplay
        {
            get { return m_LfAmountDisplay; }
            private set
            {
                m_LfAmountDisplay = value;
            }
        }

        public LabelDisplayViewModel HfCutOffDisplay
        {
            get { return m_HfCutOffDisplay; }
            private set
            {
                m_HfCutOffDisplay = value;
            }
        }

        public LabelDisplayViewModel HfDriveDisplay
        {
            get { return m_HfDriveDisplay; }
            private set
            {
                m_HfDriveDisplay = value;
            }
        }

        public LabelDisplayViewModel HfAmountDisplay
        {
            get { return m_HfAmountDisplay; }
            private set
            {
                m_HfAmountDisplay = value;
            }
        }

        public LabelDisplayViewModel OutputGainDisplay
        {
            get { return m_OutputGainDisplay; }
            private set
            {
                m_OutputGainDisplay = value;
            }
        }

        /// <summary>
        /// Passes the controls to the scope as a dictionary from control to string key. The keys
        /// are literal and do not always match the property names: InputGain goes in as "Input" and
        /// OutputGain as "Output". Renaming a property therefore leaves its key unchanged, while
        /// editing a key changes what the scope receives.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { InputGain, "Input" },
                { LfCutOff, "LfCutOff" },
                { LfDrive, "LfDrive" },
                { LfAmount, "LfAmount" },
                { HfCutOff, "HfCutOff" },
                { HfDrive, "HfDrive" },
                { HfAmount, "HfAmount" },
                { OutputGain, "Output" },
            });

            // This guard does more than skip work. Without labels the display properties are null,
            // and adding a null key through a Dictionary collection initializer throws
            // ArgumentNullException.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { InputGainDisplay, "InputDisplay" },
                    { LfCutOffDisplay, "LfCutOffDisplay" },
                    { LfDriveDisplay, "LfDriveDisplay" },
                    { LfAmountDisplay, "LfAmountDisplay" },
                    { HfCutOffDisplay, "HfCutOffDisplay" },
                    { HfDriveDisplay, "HfDriveDisplay" },
                    { HfAmountDisplay, "HfAmountDisplay" },
                    { OutputGainDisplay, "OutputDisplay" }
                });
            }
        }

        /// <summary>
        /// Backing fields for the properties above, written only through the private setters during
        /// construction.
        /// </summary>
        private SelectableRealAssignerControlData m_InputGain;
        private SelectableRealAssignerControlData m_LfCutOff;
        private SelectableRealAssignerControlData m_LfDrive;
        private SelectableRealAssignerControlData m_LfAmount;
        private SelectableRealAssignerControlData m_HfCutOff;
        private SelectableRealAssignerControlData m_HfDrive;
        private SelectableRealAssignerControlData m_HfAmount;
        private SelectableRealAssignerControlData m_OutputGain;
        private LabelDisplayViewModel m_InputGainDisplay;
        private LabelDisplayViewModel m_LfCutOffDisplay;
        private LabelDisplayViewModel m_LfDriveDisplay;
        private LabelDisplayViewModel m_LfAmountDisplay;
        private LabelDisplayViewModel m_HfCutOffDisplay;
        private LabelDisplayViewModel m_HfDriveDisplay;
        private LabelDisplayViewModel m_HfAmountDisplay;
        private LabelDisplayViewModel m_OutputGainDisplay;
        /// <summary>
        /// Captured once in the constructor. It decides both whether the display view models exist
        /// and whether LoadInScope registers them.
        /// </summary>
        private readonly bool MakeLabelViewModel;
    }
}
