/*
 * Holds the bay's master selected path, previous and next path switches, and three label displays,
 * and binds them to assigner controls. The constructor creates all six and passes them to
 * AddChildren. Load binds them in one scope whose regularity, regular, index and name prefix are
 * all fixed literals. ChannelDetailsViewModel subscribes to the master selected path's
 * SelectedPathChanged event to follow path changes.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
  public class SelectedPathViewModel : ContainerViewModel
  {
    private MasterSelectedPathViewModel selectedPath;
    private LedSwitchAssignerControlViewModel prevPath;
    private LedSwitchAssignerControlViewModel nextPath;
    private LabelDisplayViewModel selectedPathType;
    private LabelDisplayViewModel selectedPathNumber;
    private LabelDisplayViewModel selectedPathShortNumber;

    #region SelectedPathProperties
    /// <summary>
    /// Single bay monitoring selected path for path specific controls
    /// comprising SelectedPath, Previous, Next, Selected Path Type, Selected Path.
    /// </summary>
    public MasterSelectedPathViewModel SelectedPath
    {
      get { return selectedPath; }
      private set { selectedPath = value; }
    }
    public LedSwitchAssignerControlViewModel PrevPath
    {
      get { return prevPath; }
      private set { prevPath = value; }
    }
    
    public LedSwitchAssignerControlViewModel NextPath
    {
      get { return nextPath; }
      private set { nextPath = value; }
    }
    public LabelDisplayViewModel SelectedPathType
    {
      get { return selectedPathType; }
      private set { selectedPathType = value; }
    }
    public LabelDisplayViewModel SelectedPathNumber
    {
      get { return selectedPathNumber; }
      private set { selectedPathNumber = value; }
    }
    public LabelDisplayViewModel SelectedPathShortNumber
    {
      get { return selectedPathShortNumber; }
      private set { selectedPathShortNumber = value; }
    }
    #endregion
    public SelectedPathViewModel()
    {
      // The properties are assigned inside the argument list, so each child registered by
      // AddChildren is the same object its property returns.
      AddChildren(SelectedPath = new MasterSelectedPathViewModel(), PrevPath = new LedSwitchAssignerControlViewModel(),
        NextPath = new LedSwitchAssignerControlViewModel(), 
        SelectedPathType = new LabelDisplayViewModel(), SelectedPathNumber = new LabelDisplayViewModel(),
        SelectedPathShortNumber = new LabelDisplayViewModel()
      );
    }
    /// <summary>
    /// The scope values are literals (Regularity2, regular 1, index 0, prefix "BaySelectedPath.")
    /// rather than values from a caller. Every instance therefore binds under the same scope
    /// settings.
    /// </summary>
    public override void Load()
    {
      using (var assignerScope = new AssignerScope
      {
        Regularity = AssignerRegularity.Regularity2,
        Regular = 1,
        Index = 0,
        NamePrefix = "BaySelectedPath."
      })
      {
        // The assigner names match the property names except SelectedPath, which is built as
        // "MasterSelectedPath".
        assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
        {
          { SelectedPath, "MasterSelectedPath"},
          { PrevPath, "PrevPath"},
          { NextPath, "NextPath"},
          { SelectedPathType, "SelectedPathType" },
          { SelectedPathNumber, "SelectedPathNumber"},
          { SelectedPathShortNumber, "SelectedPathShortNumber"},
        });
      }
    }
  }
}
