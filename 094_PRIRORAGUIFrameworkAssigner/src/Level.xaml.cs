/*
 * Code-behind for a level view that exposes four bool dependency properties for its markup to bind
 * to; the constructor only loads that markup. None of the properties has a change callback, so
 * whatever they do happens in the markup that reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class Level
    {
        #region DependencyProperties

        /// <summary>
        /// Registered without metadata, so Mute falls back to the bool default of false.
        /// </summary>
        public static readonly DependencyProperty MuteProperty = DependencyProperty.Register("Mute", typeof (bool), typeof (Level));

        public bool Mute
        {
            get { return (bool) GetValue(MuteProperty); }
            set { SetValue(MuteProperty, value); }
        }

        /// <summary>
        /// The only property here that starts as true: the zero value is shown unless a caller
        /// turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowZeroValueProperty = DependencyProperty.Register("ShowZeroValue", typeof(bool), typeof(Level), new PropertyMetadata(true));

        public bool ShowZeroValue
        {
            get { return (bool)GetValue(ShowZeroValueProperty); }
            set { SetValue(ShowZeroValueProperty, value); }
        }

        public static readonly DependencyProperty BringZeroMarkerToFrontProperty = DependencyProperty.Register("BringZeroMarkerToFront", typeof(bool), typeof(Level), new PropertyMetadata(false));

        public bool BringZeroMarkerToFront
        {
            get { return (bool)GetValue(BringZeroMarkerToFrontProperty); }
            set { SetValue(BringZeroMarkerToFrontProperty, value); }
        }

        public static readonly DependencyProperty UseMainColourProperty = DependencyProperty.Register("UseMainColour", typeof(bool), typeof(Level), new PropertyMetadata(false));

        public bool UseMainColour
        {
            get { return (bool)GetValue(UseMainColourProperty); }
            set { SetValue(UseMainColourProperty, value); }
        }

        #endregion //DependencyProperties

        public Level()
        {
            this.InitializeComponent();
        }
    }
}
