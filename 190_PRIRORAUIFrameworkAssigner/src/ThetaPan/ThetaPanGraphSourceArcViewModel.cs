/*
 * Holds the arc drawn between the outermost graph sources: nullable start and end angles in
 * degrees, an IsValid that is true only when both ends are set, and an inverted flag. Every setter
 * raises change notifications only when the value actually changes.
 */
namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    /// <summary>
    /// ViewModel you use to define the position and size of "surround" sources
    /// </summary>
    public class ThetaPanGraphSourceArcViewModel : ViewModel
    {
        #region FieldsAndAutoProperties

        /// <summary>
        /// Null means that end is unset, and the arc is invalid until both ends have values.
        /// </summary>
        private double? m_startAngle;
        private double? m_endAngle;
        private bool m_soundfieldIsInverted;

        #endregion FieldsAndAutoProperties

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public ThetaPanGraphSourceArcViewModel()
        {
        }

        #endregion Constructors

        #region PropertiesAndIndexers

        /// <summary>
        /// Gets or sets angle in degrees
        /// </summary>
        public double? StartAngle
        {
            get { return m_startAngle; }
            set
            {
                if (m_startAngle != value)
                {
                    // Validity is sampled before the change so that IsValid is announced only when
                    // it flips; setting StartAngle while EndAngle is null leaves IsValid false and
                    // raises no IsValid event.
                    bool currentIsValid = IsValid;

                    m_startAngle = value;

                    OnPropertyChanged("StartAngle");

                    if (IsValid != currentIsValid)
                    {
                        OnPropertyChanged("IsValid");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets angle in degrees
        /// </summary>
        public double? EndAngle
        {
            get { return m_endAngle; }
            set
            {
                if (m_endAngle != value)
                {
                    bool currentIsValid = IsValid;

                    m_endAngle = value;

                    OnPropertyChanged("EndAngle");

                    if (IsValid != currentIsValid)
                    {
                        OnPropertyChanged("IsValid");
                    }
                }
            }
        }

        public bool IsValid
        {
            get
            {
                return StartAngle.HasValue && EndAngle.HasValue;
            }
        }

        public bool SoundfieldIsInverted
        {
            get { return m_soundfieldIsInverted; }
            set
            {
                // The graph sets this true only in width mode with a negative width, when it also
                // swaps the arc ends.
                if (m_soundfieldIsInverted != value)
                {
                    m_soundfieldIsInverted = value;

                    OnPropertyChanged("SoundfieldIsInverted");
                }
            }
        }

        #endregion PropertiesAndIndexers
    }
}
