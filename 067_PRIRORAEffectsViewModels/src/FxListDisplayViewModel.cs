/*
 * Turns the available effects rack blocks reported by the assigner into one ChannelEffects entry
 * per valid channel mode. Each entry lists the effects that mode can host. The result is published
 * through FxListDisplayList, which raises FxListDisplayListChanged and then PropertyChanged.
 */
namespace PRIRORA.Effects.ViewModels
{
    using System;
    using System.Collections.Generic;

    using DisplayUtils;

    using NetworkTypes;

    using RalneRen.Platform.EffectsRack;

    using UIFramework.Assigner;

    public class FxListDisplayViewModel : AssignerControlViewModel
    {
        private List<ChannelEffects> fxListDisplayList;

        public FxListDisplayViewModel()
        {
            this.fxListDisplayList = null;
        }

        public List<ChannelEffects> FxListDisplayList
        {
            get => this.fxListDisplayList;

            set
            {
                // List<T> does not override Equals, so this is a reference check. The fresh list
                // built in HandleDisplay always passes it.
                if (Equals(value, this.fxListDisplayList))
                {
                    return;
                }

                this.fxListDisplayList = value;
                this.OnFxListDisplayListChanged();
                this.OnPropertyChanged();
            }
        }

        // Where the magic happens
        // We only get available blocks, but can display all possible types
        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is AvailableEffectsRackBlocksValueEventArgs availableEffectsRackBlocksValueEventArgs)
            {
                var cht = new List<ChannelEffects>();
                foreach (var channelMode in ChannelModesUtilities.ValidChannelModes)
                {
                    // The None mode gets null Effects rather than an empty list, so consumers must
                    // allow for null.
                    if (channelMode == ChannelModes.None)
                    {
                        cht.Add(new ChannelEffects { ChannelMode = channelMode, Effects = null });
                    }
                    else
                    {
                        // Effects are looked up by the mode's leg count. The flag is true when the
                        // mode has a format id.
                        var effects = EffectsRackAvailableEffects.GetEffects(
                            availableEffectsRackBlocksValueEventArgs,
                            ChannelModesUtilities.GetNumLegs(channelMode),
                            ChannelModesUtilities.GetFormatId(channelMode) != null);
                        cht.Add(new ChannelEffects { ChannelMode = channelMode, Effects = effects });
                    }
                }

                this.FxListDisplayList = cht;
            }
        }

        public event EventHandler FxListDisplayListChanged;

        protected virtual void OnFxListDisplayListChanged()
        {
            this.FxListDisplayListChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
