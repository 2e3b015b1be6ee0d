/*
 * Builds the stereo ident generator tool page from five LED switch controls. The constructor
 * creates them and registers them as children. LoadInScope first calls LoadAllScopedChildren on
 * the scope and then binds each switch to a fixed string key in one BuildAssignerControls call, so
 * the keys below must match the names the scope expects.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    /// <summary>
    /// STEREO IDENT GENERATOR Tool Page
    /// </summary>
    public class StereoIdentGeneratorViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel glits;
        public LedSwitchAssignerControlViewModel Glits { get => glits; private set => glits = value; }

        private LedSwitchAssignerControlViewModel ebu;
        public LedSwitchAssignerControlViewModel Ebu { get => ebu; private set => ebu = value; }

        private LedSwitchAssignerControlViewModel measuringSignal;
        public LedSwitchAssignerControlViewModel MeasuringSignal { get => measuringSignal; private set => measuringSignal = value; }

        private LedSwitchAssignerControlViewModel permittedMaxSignal;
        public LedSwitchAssignerControlViewModel PermittedMaxSignal { get => permittedMaxSignal; private set => permittedMaxSignal = value; }

        private LedSwitchAssignerControlViewModel generate;
        public LedSwitchAssignerControlViewModel Generate { get => generate; private set => generate = value; }

        public StereoIdentGeneratorViewModel()
        {
            // Each property is assigned inside the argument list, so the backing fields are set
            // before AddChildren receives the same instances; the children are registered in the
            // order listed.
            AddChildren(
                Glits = new LedSwitchAssignerControlViewModel(),
                Ebu = new LedSwitchAssignerControlViewModel(),
                MeasuringSignal = new LedSwitchAssignerControlViewModel(),
                PermittedMaxSignal = new LedSwitchAssignerControlViewModel(),
                Generate = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// Virtual, so a derived page can replace this step; an override that skips the base call
        /// loses both the child loading and the switch bindings.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            // Keys are used exactly as written, dotted prefixes included; renaming one here breaks
            // its binding without a compile error.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Glits, "IdentType.GLITS" },
                { Ebu, "IdentType.EBU" },
                { MeasuringSignal, "GainOption.MS" },
                { PermittedMaxSignal, "GainOption.PMS" },
                { Generate, "Generate" }
            });
        }
    }
}
