/*
 * Holds the state that the dynamics transfer-function graphs share: point count, colour,
 * calculator, combined output validity and an in-circuit switch, each exposed as a bindable
 * property. Derived classes create the calculator in their constructors and push colour and
 * validity through the protected setters. Loading from an assigner scope is left to each subclass.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Dynamics
{
    public abstract class DynamicsSectionTransferFunctionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Constants

        /// <summary>
        /// Span in dB passed to the calculators created by the derived graphs.
        /// </summary>
        public const double PlotRangeDb = 80.0;

        #endregion

        #region Fields

        #region Private

        private int _numPlotPoints = 0;
        private LedColourType _graphColour;
        private DynGraphCalc _graphCalculator = null;
        private OutputValidity _graphOutputValidity;

        private LedSwitchAssignerControlViewModel _inCircuitSwitch = null;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Runs before any derived constructor body, so subclasses can read NumPlotPoints when
        /// building their calculator.
        /// </summary>
        protected DynamicsSectionTransferFunctionViewModel( int numPlotPoints )
        {
            NumPlotPoints = numPlotPoints;
        }

        #endregion

        #region Public Properties

        public int NumPlotPoints
        {
            get{ return _numPlotPoints;}
            // Raises a change notification on every set, even when the value is unchanged, unlike
            // the other setters in this class.
            protected set
            {
                _numPlotPoints = value;
                OnPropertyChanged( "NumPlotPoints" );
            }
        }

        public LedColourType GraphColour
        {
            get { return _graphColour; }
            protected set
            {
                if( _graphColour == value )
                    return;

                _graphColour = value;
                OnPropertyChanged( "GraphColour" );
            }
        }

        public DynGraphCalc GraphCalculator
        {
            get{ return _graphCalculator; }
            protected set
            {
                // Reference comparison, so assigning the same calculator instance again is
                // ignored.
                if( _graphCalculator == value )
                    return;

                _graphCalculator = value;
                OnPropertyChanged( "GraphCalculator" );
            }
        }
        public OutputValidity GraphOutputValidity
        {
            get{ return _graphOutputValidity; }
            protected set
            {
                if( _graphOutputValidity == value )
                    return;

                _graphOutputValidity = value;
                OnPropertyChanged( "GraphOutputValidity" );
            }
        }

        /// <summary>
        /// Public setter. This class only stores the switch and notifies; it attaches no handlers
        /// to it.
        /// </summary>
        public LedSwitchAssignerControlViewModel InCircuitSwitch
        {
            get{ return _inCircuitSwitch; }
            set
            {
                if( _inCircuitSwitch == value )
                    return;

                _inCircuitSwitch = value;
                OnPropertyChanged( "InCircuitSwitch" );
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each graph type wires its controls from the given scope here.
        /// </summary>
        public abstract void LoadInScope( AssignerScope assignerScope );

        #endregion
    }
}
