/*
 * Tracks an LED colour control. A prepare sets which colours are offered and whether the output is
 * active, a display updates MainColour only while active, and SendColour pushes a user choice back
 * out. HandlePrepare must run with a valid output before any display takes effect, because
 * activated starts false.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PixelColour = System.Windows.Media.Color;
using System;

namespace PRIRORA.UIFramework.Assigner
{
    public class ColourAssignerControlViewModel : AssignerControlViewModel
    {
        #region privates
        /// <summary>
        /// True only while the last prepare reported a valid output. It gates HandleDisplay.
        /// </summary>
        bool activated;

        private LedColourType[] validColours;

        /// <summary>
        /// Shared empty array used when a prepare carries no colour list. It avoids handing out
        /// null.
        /// </summary>
        private static readonly LedColourType[] defaultValidColours = new LedColourType[0];
        #endregion

        #region publics
        public event EventHandler ValidColoursChanged;

        #region protected
        private void OnValidColoursChanged()
        {
            ValidColoursChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        public LedColourType[] ValidColours
        {
            get
            {
                return this.validColours;
            }
            // Raises ValidColoursChanged on every assignment, even when the same array is set
            // again.
            private set
            {
                this.validColours = value;
                this.OnValidColoursChanged();
            }
        }
        #endregion

        #region constructors
        public ColourAssignerControlViewModel()
        {

        }
        #endregion

        #region protected methods
        protected override void HandlePrepare(PrepareEventArgs e)
        {
            this.activated = e.OutputValid == OutputValidity.Valid;

            EnumPrepareEventArgs<LedColourType> enumPrepareEventArgs = e as EnumPrepareEventArgs<LedColourType>;
            if (enumPrepareEventArgs != null)
            {
                this.ValidColours = enumPrepareEventArgs.ValidEnumEntries;
            }
            else
            {
                // Any prepare that is not a LedColourType enum prepare leaves no colours offered.
                this.ValidColours = defaultValidColours;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            EnumValueEventArgs<LedColourType> enumValueEventArgs = e as EnumValueEventArgs<LedColourType>;
            if (enumValueEventArgs != null && this.activated)
            {
                MainColour = enumValueEventArgs.EnumValue;
            }
        }

        public void SendColour(LedColourType newColour)
        {
            EventAssignerControl assignerControl = this.EventAssignerControl;
            // Nothing is sent when no EventAssignerControl is attached.
            assignerControl?.Send(new EnumValueEventArgs<LedColourType>(newColour));
        }
        #endregion
    }
}
