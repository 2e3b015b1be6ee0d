/*
 * Adds a gain control and a feed-point control to a bus display and binds them to the names
 * "Level" and "FeedPoint", after the base class has loaded its own controls.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
  public class StemBusDisplayViewModel : BusDisplayViewModel
  {
    private RealAssignerControlViewModel gain;

    private FeedPointAssignerControlViewModel feedPoint;

    public StemBusDisplayViewModel(int index) : base(index)
    {
      // Both controls are registered as children so they take part in the container's handling of
      // its children.
      this.AddChildren(
        this.Gain = new RealAssignerControlViewModel(),
        this.FeedPoint = new FeedPointAssignerControlViewModel());
    }

    public RealAssignerControlViewModel Gain
    {
      get { return this.gain; }

      private set { this.gain = value; }
    }

    public FeedPointAssignerControlViewModel FeedPoint
    {
      get
      {
        return this.feedPoint;
      }

      private set
      {
        this.feedPoint = value;
      }
    }

    public override void LoadInScope(AssignerScope assignerScope)
    {
      // The base controls load first into the same scope, then the two added here.
      base.LoadInScope(assignerScope);

      assignerScope.BuildAssignerControls(
        new Dictionary<IBuildsAssignerControl, string>
        {
        { this.Gain, "Level" },
        { this.FeedPoint, "FeedPoint" }
        });
    }
  }
}
