/*
 * Describes the effect in a rack slot by its rack type, block count, channel mode and format, and
 * derives legs per block from the channel mode. Setting the channel mode updates a cached leg
 * count, and setting the type to none clears the block count, channel mode and format.
 */
using PRIRORA.DisplayUtils;

using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels
{
    public class RackEffect
    {
        #region Fields

        private EffectsRackType rackType;
        int numBlocks = 0;
        private ChannelModes channelMode;
        /// <summary>
        /// Cached from ChannelModesUtilities.GetNumLegs whenever ChannelMode is set; no property
        /// writes it directly.
        /// </summary>
        int numLegs;
        FormatId formatId;

        #endregion Fields

        public EffectsRackType RackType
        {
            get
            {
                return this.rackType;
            }
            set
            {
                this.rackType = value;
                // The reset assigns the fields directly, so the ChannelMode setter does not run
                // and numLegs keeps its earlier value; because NumBlocks becomes 0,
                // GetNumLegsPerBlock still returns 0.
                if (this.rackType == EffectsRackType.EffectsRackNone)
                {
                    this.numBlocks = 0;
                    this.channelMode = ChannelModes.None;
                    this.formatId = null;
                }

            }

        }


        public int NumBlocks
        {
            get
            {
                return this.numBlocks;
            }
            set
            {
                this.numBlocks = value;
            }
        }

        public ChannelModes ChannelMode
        {
            get
            {
                return this.channelMode;
            }
            set
            {
                this.channelMode = value;
                this.numLegs = ChannelModesUtilities.GetNumLegs(this.channelMode);
            }
        }

        public FormatId FormatId
        {
            get
            {
                return this.formatId;
            }
            set
            {
                this.formatId = value;
            }
        }

        public string ChannelModeDescription
        {
            get
            {
                return ChannelModesUtilities.GetChannelModeDescription(this.channelMode);
            }
        }






        #region Private methods



        private void CopyActivity()
        {

        }



        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Uses integer division: if GetNumLegs gives 6 and NumBlocks is 2 the result is 3, while 5
        /// legs over 2 blocks gives 2 and drops the remainder. A block count of 0 returns 0 rather
        /// than dividing by zero.
        /// </summary>
        public int GetNumLegsPerBlock()
        {
            if (this.numBlocks != 0)
            {
                return this.numLegs / this.numBlocks;
            }
            else
            {
                return 0;
            }
        }




        #endregion Public methods


    }

}
