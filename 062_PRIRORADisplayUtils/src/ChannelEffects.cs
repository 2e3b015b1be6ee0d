/*
 * Holds a channel's mode together with a sequence of effect entries, each a rack type, an effect
 * status and an integer. It is a plain settable container with no validation.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public class ChannelEffects
    {
        private ChannelModes channelMode;
        /// <summary>
        /// Stays null until Effects is assigned, since the parameterless constructor sets nothing.
        /// </summary>
        private IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> effects;

        public ChannelEffects()
        {
        }

        public ChannelModes ChannelMode
        {
            get => this.channelMode;
            set => this.channelMode = value;
        }

        public IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> Effects
        {
            get => this.effects;
            set => this.effects = value;
        }
    }

}
