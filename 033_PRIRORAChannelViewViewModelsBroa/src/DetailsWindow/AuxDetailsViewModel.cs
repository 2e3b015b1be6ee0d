/*
 * Builds the controls for one aux send in the details window and binds each one to an assigner
 * name once a scope is supplied. The constructor creates the controls and registers them as
 * children. LoadInScope then extends the caller's scope with an "AuxDetails." prefix, sets its
 * index to Number, and names each control. Number must be set before LoadInScope runs, because it
 * becomes the scope index that the names are built under.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class AuxDetailsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public AuxDetailsViewModel()
        {
            AddChildren(new UIFramework.ViewModel[]
            {
                Select = new LedSwitchAssignerControlViewModel(),
                RouteIn = new LedSwitchAssignerControlViewModel(),

                Pan = new RealAssignerControlViewModel(),
                Width = new RealAssignerControlViewModel(),
                Level = new RealAssignerControlViewModel(),

                Name = new LabelDisplayViewModel(),
                PathNumber = new LabelDisplayViewModel(),
                FeedPoint = new FeedPointAssignerControlViewModel(),


            });
        }

        public LedSwitchAssignerControlViewModel Select { get; private set; }
        public LedSwitchAssignerControlViewModel RouteIn { get; private set; }
        public RealAssignerControlViewModel Pan { get; private set; }
        public RealAssignerControlViewModel Width { get; private set; }
        public RealAssignerControlViewModel Level { get; private set; }
        
        public LabelDisplayViewModel Name { get; private set; }
        public LabelDisplayViewModel PathNumber { get; private set; }
        public FeedPointAssignerControlViewModel FeedPoint { get; private set; }
        public int Number { get; set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is disposed when the block ends, after every control has been
            // built from it.
            using (var auxesScope = assignerScope.Extend("AuxDetails."))
            {
                auxesScope.Index = Number;

                // FeedPoint is registered under "PrePost" rather than its property name; every
                // other entry uses its own property name.
                Extensions.BuildAssignerControls(auxesScope, new Dictionary<IBuildsAssignerControl, string>()
                {
                    {Select, "Select"},
                    {RouteIn, "RouteIn"},
                    {Pan, "Pan"},
                    {Width, "Width"},
                    {Level, "Level"},
                    {Name, "Name"},
                    {PathNumber, "PathNumber"},
                    {FeedPoint, "PrePost"},
                });
            }
        }

        /// <summary>
        /// Toggling is done by sending a press to the RouteIn switch, not by setting a value here.
        /// </summary>
        public void ToggleRouteIn()
        {
            RouteIn.SendPress();
        }
    }
}
