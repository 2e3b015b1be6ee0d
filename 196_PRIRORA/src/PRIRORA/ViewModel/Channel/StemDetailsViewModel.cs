/*
 * Binds one stem's detail controls to assigner properties: select and route-in LED switches, name
 * and path-number labels, a level value and a feed point. The constructor creates all six and
 * registers them as children. LoadInScope binds them in a "StemDetails." scope indexed by Number,
 * so Number must be set first, and ToggleRouteIn lets callers press the route-in switch directly.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;


namespace PRIRORA.ViewModel.Channel
{
    public class StemDetailsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Private Fields

        private LedSwitchAssignerControlViewModel _select;

        private LedSwitchAssignerControlViewModel _routeIn;

        private LabelDisplayViewModel _name;

        private LabelDisplayViewModel _pathNumber;

        private RealAssignerControlViewModel _level;

        private FeedPointAssignerControlViewModel _feedPoint;

        #endregion

        public StemDetailsViewModel() : base()
        {
            // Assigning the properties inside AddChildren stores and registers each control in one
            // step; LoadInScope expects all six to be non-null.
            AddChildren(
                Select = new LedSwitchAssignerControlViewModel(),
                RouteIn = new LedSwitchAssignerControlViewModel(),
                Name = new LabelDisplayViewModel(),
                PathNumber = new LabelDisplayViewModel(),
                Level = new RealAssignerControlViewModel(),
                FeedPoint = new FeedPointAssignerControlViewModel()
            );
        }

        #region Properties

        public LedSwitchAssignerControlViewModel Select
        {
            get
            {
                return _select;
            }
            private set
            {
                _select = value;
            }
        }

        public LedSwitchAssignerControlViewModel RouteIn
        {
            get
            {
                return _routeIn;
            }
            private set
            {
                _routeIn = value;
            }
        }

        public LabelDisplayViewModel Name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }

        public LabelDisplayViewModel PathNumber
        {
            get
            {
                return _pathNumber;
            }
            private set
            {
                _pathNumber = value;
            }
        }

        public RealAssignerControlViewModel Level
        {
            get
            {
                return _level;
            }
            private set
            {
                _level = value;
            }
        }

        public FeedPointAssignerControlViewModel FeedPoint
        {
            get
            {
                return _feedPoint;
            }
            private set
            {
                _feedPoint = value;
            }
        }

        #endregion

        #region Number

        /// <summary>
        /// Read by LoadInScope as the scope index, so each stem binds to its own properties; it
        /// stays 0 if never set.
        /// </summary>
        private int _number;
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
            }
        } 

        #endregion

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (AssignerScope extendedScope = assignerScope.Extend("StemDetails."))
            {
                // Index must be set before building, so that every control in the dictionary binds
                // at this stem's number.
                extendedScope.Index = Number;
                // The FeedPoint control is bound to the "PrePost" property rather than to a
                // property named after itself; the other five use their own names.
                extendedScope
                    .BuildAssignerControls(
                        new Dictionary<IBuildsAssignerControl, string>()
                        {
                            { Select, "Select" },
                            { RouteIn, "RouteIn" },
                            { Name, "Name" },
                            { PathNumber, "PathNumber" },
                            { Level, "Level" },
                            { FeedPoint, "PrePost" }
                        });
            }
        }

        /// <summary>
        /// Goes through the RouteIn control's SendPress; this class holds no route-in state of its
        /// own.
        /// </summary>
        public void ToggleRouteIn()
        {
            RouteIn.SendPress();
        }
    }
}
