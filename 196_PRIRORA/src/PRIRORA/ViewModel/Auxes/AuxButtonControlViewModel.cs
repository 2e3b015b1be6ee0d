/*
 * Holds the controls for one aux bus strip: feed point, LED format, width, level and pan, plus the
 * Select, InOut and Name controls inherited from BusSelectorViewModel. All five new controls are
 * registered as children. Changes to the touched state of width, level and pan are forwarded as
 * one BusControlIsTouchedChanged event, and BusControlTouched combines the three with a logical
 * OR. LoadInScope binds each control to a named assigner control in whatever scope the caller
 * passes.
 */
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Auxes
{
    public class AuxButtonControlViewModel : BusSelectorViewModel, ILoadsInAssignerScope
    {
        #region Private Properties

        private readonly FeedPointAssignerControlViewModel feedPoint;

        private readonly LedAssignerControlViewModel ledFormat;

        private readonly EffectiveRealAssignerControlViewModel level;

        private readonly RealAssignerControlViewModel width;

        private readonly RealAssignerControlViewModel pan;

        public event EventHandler BusControlIsTouchedChanged;
        #endregion //Private Properties

        #region Public Methods

        public AuxButtonControlViewModel()
        {
            // The readonly fields are assigned inside the array initializer, so each control is
            // created, stored and registered as a child in one statement.
            base.AddChildren(new UIFramework.ViewModel[] 
                            {
                                feedPoint = new FeedPointAssignerControlViewModel(),
                                ledFormat = new LedAssignerControlViewModel(),
                                width = new RealAssignerControlViewModel(),
                                level = new EffectiveRealAssignerControlViewModel(),
                                pan = new RealAssignerControlViewModel()                               
                            });

            // Only width, level and pan feed the touched state. Feed point and LED format never
            // affect BusControlTouched or its event.
            Width.EquivalentControlIsTouchedChanged += OnEquivalentControlIsTouchedChanged;
            Level.EquivalentControlIsTouchedChanged += OnEquivalentControlIsTouchedChanged;
            Pan.EquivalentControlIsTouchedChanged += OnEquivalentControlIsTouchedChanged;
        }

        #endregion // Public Methods

        #region Public Properties

        public FeedPointAssignerControlViewModel FeedPoint
        {
            get 
            {
                return feedPoint;
            }
        }

        public LedAssignerControlViewModel LedFormat
        {
            get
            {
                return ledFormat;
            }
        }
        
        public EffectiveRealAssignerControlViewModel Level
        {
            get
            {
                return level;
            }
        }
        
        public RealAssignerControlViewModel Width
        {
            get
            {
                return width;
            }
        }

        public RealAssignerControlViewModel Pan
        {
            get
            {
                return pan; 
            }
        }

        public bool BusControlTouched
        {
            get
            {
                // True if any of the three is touched. For example, if only Pan is touched the
                // result is true; if none are, it is false.
                return Width.EquivalentControlIsTouched ||
                       Level.EquivalentControlIsTouched ||
                       Pan.EquivalentControlIsTouched;
            }
        }
        
        #endregion // Public Properties
        
        private void OnEquivalentControlIsTouchedChanged(object sender, EventArgs e)
        {
            // The event is forwarded on every underlying change, without checking whether the
            // combined value changed. For example, if Width is released while Level is still held,
            // the event fires but BusControlTouched stays true.
            EventHandler handler = BusControlIsTouchedChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // FeedPoint is built with its own call under the name "LedPrePost" and is not part of
            // the dictionary below.
            FeedPoint.BuildAssignerControl(assignerScope, "LedPrePost");

            // These names are fixed for every strip. The details views set the scope's Index
            // before each call, and that index tells one strip's controls from another's.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {{Select, "SelectButton"}, {InOut, "InOutButton"}, {Name, "Name"}, {LedFormat, "LedFormat"},
                {Width, "AuxWidth"}, {Level, "AuxLevel"}, {Pan, "AuxPan"}});
        }
    }
}
