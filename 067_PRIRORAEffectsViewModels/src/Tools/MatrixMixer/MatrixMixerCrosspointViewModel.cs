/*
 * Holds the view-model for one matrix mixer crosspoint, along with two small types that pair an
 * output's shared display info with either a crosspoint or a mute switch. A crosspoint owns four
 * child controls: a name, an "In" switch, a gain and a gain string. When it is loaded into an
 * assigner scope, it binds those controls under a prefix built from its input and output indices.
 * A name supplied by the caller is left unbound here, so only a name the crosspoint created itself
 * gets bound.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.MatrixMixer
{
    public class MatrixMixerCrosspointViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly int inputIndex;
        private readonly int outputIndex;
        /// <summary>
        /// True only when the constructor had to create its own name; LoadInScope binds Name just
        /// in that case, so a name supplied by the caller is never bound again under the crosspoint
        /// prefix.
        /// </summary>
        private readonly bool noNameSpecified;
        private readonly ValueDisplayStringViewModel name;
        private readonly LedSwitchAssignerControlViewModel @in;
        private readonly SelectableRealAssignerControlData gain;
        private readonly ValueDisplayStringViewModel gainStr;

        public MatrixMixerCrosspointViewModel(int inputIndex, int outputIndex, ValueDisplayStringViewModel name = null)
        {
            this.inputIndex = inputIndex;
            this.outputIndex = outputIndex;

            noNameSpecified = name == null;

            // A supplied name still becomes a child here; MatrixMixerViewModel passes one input's
            // name object to every crosspoint in that input's row, so it is a child of each of
            // them.
            AddChildren(
                this.name = name ?? new ValueDisplayStringViewModel(),
                @in = new LedSwitchAssignerControlViewModel(),
                gain = new SelectableRealAssignerControlData(),
                gainStr = new ValueDisplayStringViewModel()
                );
        }

        public int InputIndex { get { return inputIndex; } }

        public int OutputIndex { get { return outputIndex; } }

        public ValueDisplayStringViewModel Name { get { return name; } }

        public LedSwitchAssignerControlViewModel In { get { return @in; } }

        public SelectableRealAssignerControlData Gain { get { return gain; } }

        public ValueDisplayStringViewModel GainStr { get { return gainStr; } }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // For input 2 and output 5 the extension is "XP.2.5.", and In, Gain and Gain.Str are
            // then built inside that extended scope.
            AssignerScope crosspointScope = assignerScope.Extend("XP." + InputIndex + "." + OutputIndex + ".");

            if (noNameSpecified)
                crosspointScope.BuildAssignerControl(Name, "Name");

            crosspointScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                  {
                                                      {In, "In"},
                                                      {Gain, "Gain"},
                                                      {GainStr, "Gain.Str"},
                                                  });
        }
    }

    /// <summary>
    /// Ties a crosspoint to the display info of the output column it appears in; every crosspoint
    /// in that column shares the same info object.
    /// </summary>
    public class MatrixMixerDisplayedCrosspoint
    {
        private readonly MatrixMixerDisplayedOutputInfo outputInfo;
        private readonly MatrixMixerCrosspointViewModel crosspoint;

        public MatrixMixerDisplayedCrosspoint(MatrixMixerDisplayedOutputInfo outputInfo, MatrixMixerCrosspointViewModel crosspoint)
        {
            this.outputInfo = outputInfo;
            this.crosspoint = crosspoint;
        }

        public MatrixMixerDisplayedOutputInfo OutputInfo { get { return outputInfo; } }

        public MatrixMixerCrosspointViewModel Crosspoint { get { return crosspoint; } }
    }

    /// <summary>
    /// Pairs an output's mute switch with that output's shared display info, which is the same
    /// object its crosspoints use.
    /// </summary>
    public class MatrixMixerDisplayedOutputMute
    {
        private readonly MatrixMixerDisplayedOutputInfo outputInfo;
        private readonly LedSwitchAssignerControlViewModel mute;

        public MatrixMixerDisplayedOutputMute(MatrixMixerDisplayedOutputInfo outputInfo, LedSwitchAssignerControlViewModel mute)
        {
            this.outputInfo = outputInfo;
            this.mute = mute;
        }

        public MatrixMixerDisplayedOutputInfo OutputInfo { get { return outputInfo; } }

        public LedSwitchAssignerControlViewModel Mute { get { return mute; } }
    }
}
