/*
 * Builds the view model for one solo bus from the bus enum and a channel count. The constructor
 * fixes the bus, derives the header text, and registers four assigner controls plus an output
 * selector as container children. LoadInScope then binds the four controls to names under a
 * per-bus prefix. Afterwards it hands the output selector the caller's unmodified scope. The
 * properties only return the fields set in the constructor, so the same child instances are used
 * for display and for binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.SoloMeters
{
    public class SoloBusViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields (7) 

        private readonly SoloBus m_soloBus;
        private readonly string m_headerLabelText;
        private readonly RealAssignerControlViewModel m_gainValue;
        private readonly LedSwitchAssignerControlViewModel m_setGainTo0dBButton;
        private readonly LedSwitchAssignerControlViewModel m_mute;
        private readonly LedSwitchAssignerControlViewModel m_clear;
        private readonly SoloOutputSelectorViewModel m_outputSelectorViewModel;

        #endregion Fields 

        #region Constructors (1) 

        public SoloBusViewModel(SoloBus soloBus, int numOfSoloChannels)
        {
            m_soloBus = soloBus;
            // The header is computed once from the enum's Description attribute; for example,
            // SoloA gives "SOLO A".
            m_headerLabelText = GetSoloBusHeaderName(soloBus);

            // Each field is assigned inside the argument list, so the instance stored in a field
            // is the same one the container holds as a child.
            AddChildren(
                m_gainValue = new RealAssignerControlViewModel(),
                m_setGainTo0dBButton = new LedSwitchAssignerControlViewModel(),
                m_mute = new LedSwitchAssignerControlViewModel(),
                m_clear = new LedSwitchAssignerControlViewModel(),
                m_outputSelectorViewModel = new SoloOutputSelectorViewModel(soloBus, numOfSoloChannels));
        }

        #endregion Constructors 

        #region Enums (1) 

        /// <summary>
        /// Description strings feed the header text, while the member names feed the control
        /// prefix, so renaming a member changes the control names it binds to.
        /// </summary>
        public enum SoloBus
        {
            [Description("SOLO A")]
            SoloA,
            [Description("SOLO B")]
            SoloB
        }

        #endregion Enums 

        #region Properties (7) 

        public SoloBus Bus
        {
            get { return m_soloBus; }
        }

        public string HeaderLabelText
        {
            get { return m_headerLabelText; }
        }

        public RealAssignerControlViewModel GainValue
        {
            get { return m_gainValue; }
        }

        public LedSwitchAssignerControlViewModel SetGainTo0dBButton
        {
            get { return m_setGainTo0dBButton; }
        }

        public LedSwitchAssignerControlViewModel Mute
        {
            get { return m_mute; }
        }

        public LedSwitchAssignerControlViewModel Clear
        {
            get { return m_clear; }
        }

        public SoloOutputSelectorViewModel OutputSelectorViewModel
        {
            get { return m_outputSelectorViewModel; }
        }

        #endregion Properties 

        #region Methods (3) 

        // Public Methods (3) 

        public static string GetSoloBusHeaderName(SoloBus bus)
        {
            return EnumExtensions.ToDescription(bus);
        }

        /// <summary>
        /// Uses the enum member name, not its Description; for example, SoloB gives "SoloB.", which
        /// combines with "Encoder.Position" to form "SoloB.Encoder.Position".
        /// </summary>
        public static string GetSoloBusControlPrefix(SoloBus bus)
        {
            return bus.ToString() + ".";
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Only Index is copied from the caller's scope; Regularity and Regular are set to
            // Regular and 1 whatever the caller used. The using block disposes the scope once the
            // controls are built.
            using (var scope = new AssignerScope
                                   {
                                       Regularity = AssignerRegularity.Regular,
                                       Regular = 1,
                                       Index = assignerScope.Index,
                                       NamePrefix = GetSoloBusControlPrefix(m_soloBus)
                                   })
            {
                // Each control is paired with its name suffix, which the scope joins to the bus
                // prefix.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                {
                                                    { GainValue, "Encoder.Position" },
                                                    { SetGainTo0dBButton, "Encoder.SetTo0dB" },
                                                    { Mute, "Encoder.Switch" },
                                                    { Clear, "ClearSwitch" }
                                                });
            }
            // Runs after the prefixed scope is disposed, and passes the caller's original scope,
            // so the selector's names carry no bus prefix from here.
            OutputSelectorViewModel.LoadInScope(assignerScope);
        }

        #endregion Methods 
    }
}
