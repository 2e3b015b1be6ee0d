namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    /// <summary>
    /// ViewModel you use to define the position and size of the source
    /// </summary>
    public class ThetaPanGraphSourceViewModel : ViewModel
    {
        #region FieldsAndAutoProperties

        /// <summary>
        /// Null hides the source; the graph shows it only while an angle is set.
        /// </summary>
        private double? m_angle;

        #endregion FieldsAndAutoProperties

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public ThetaPanGraphSourceViewModel()
        {
        }

        #endregion Constructors

        #region PropertiesAndIndexers

        /// <summary>
        /// Gets or sets angle in degrees
        /// </summary>
        public double? Angle
        {
            get { return m_angle; }
            set
            {
                if (m_angle != value)
                {
                    // IsValid is captured before the change so it is raised only when the null
                    // state flips.
                    bool currentIsValid = IsValid;

                    m_angle = value;

                    OnPropertyChanged("Angle");

                    if (IsValid != currentIsValid)
                    {
                        OnPropertyChanged("IsValid");
                    }
                }
            }
        }

        public bool IsValid
        {
            get { return Angle.HasValue; }
        }

        #endregion PropertiesAndIndexers
    }
}
