/*
 * Supplies a 1 by 1 ChannelBarMask as the visual of a FrameworkElementWrapper, creating it in
 * CreateVisual and exposing the created instance through Mask.
 */
using System.Windows.Media;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Common
{
    public class BarMaskWrapper : FrameworkElementWrapper
    {
        public BarMaskWrapper()
        {
        }

        /// <summary>
        /// Stays null until CreateVisual has run, and is replaced each time it runs.
        /// </summary>
        public ChannelBarMask Mask { get; private set; }

        protected override Visual CreateVisual()
        {
            this.Mask = new ChannelBarMask { Width = 1, Height = 1 };
            return this.Mask;
        }
    }
}
