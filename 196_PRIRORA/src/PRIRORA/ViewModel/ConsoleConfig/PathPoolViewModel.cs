/*
 * Connects a path pool's backing assigner values to a PathPoolUsageStatisticsViewModel that it
 * creates. The constructor subscribes one handler to each of the four backing IntValueChanged
 * events; each handler copies the sender's IntValue into the matching statistic, and
 * RefreshUsageStatistics copies all four at once.
 */
namespace PRIRORA.ViewModel.ConsoleConfig
{
  using System;

  using PRIRORA.UIFramework.Assigner;

  public class PathPoolViewModel : PathPoolBaseViewModel
  {
    private PathPoolUsageStatisticsViewModel pathsUsageStatisticsViewModel;

    public PathPoolViewModel(BackingDataPathPoolViewModel backingDataProcessingTypeViewModel)
      : base(backingDataProcessingTypeViewModel)
    {
      // The new statistics object starts with all counts at 0 and only gets values when a backing
      // event fires or RefreshUsageStatistics is called.
      this.PathsUsageStatisticsViewModel = new PathPoolUsageStatisticsViewModel();

      backingDataProcessingTypeViewModel.MaxAvailableDspPaths.IntValueChanged += this.updateMaxAvailableDspPaths;
      backingDataProcessingTypeViewModel.NumOfEngagedDspPaths.IntValueChanged += this.updateNumOfEngagedDspPaths;

      backingDataProcessingTypeViewModel.MaxAvailableInUsePaths.IntValueChanged += this.updateMaxAvailableInUsePaths;
      backingDataProcessingTypeViewModel.NumOfEngagedInUsePaths.IntValueChanged += this.updateNumOfEngagedInUsePaths;
    }

    public PathPoolUsageStatisticsViewModel PathsUsageStatisticsViewModel
    {
      get
      {
        return this.pathsUsageStatisticsViewModel;
      }
      set
      {
        this.pathsUsageStatisticsViewModel = value;
      }
    }

    private void updateMaxAvailableDspPaths(object sender, EventArgs e)
    {
      // Handlers read the value from the sender rather than from the backing object, and a sender
      // that is not an IntAssignerControlViewModel is ignored.
      var assigner = sender as IntAssignerControlViewModel;
      if (assigner == null)
      {
        return;
      }

      // PathsUsageStatisticsViewModel is read at call time, so if the property is replaced later,
      // updates go to the new object.
      this.PathsUsageStatisticsViewModel.MaxAvailableDspPaths = assigner.IntValue;
    }

    private void updateNumOfEngagedDspPaths(object sender, EventArgs e)
    {
      var assigner = sender as IntAssignerControlViewModel;
      if (assigner == null)
      {
        return;
      }

      this.PathsUsageStatisticsViewModel.NumOfEngagedDspPaths = assigner.IntValue;
    }

    private void updateMaxAvailableInUsePaths(object sender, EventArgs e)
    {
      var assigner = sender as IntAssignerControlViewModel;
      if (assigner == null)
      {
        return;
      }

      this.PathsUsageStatisticsViewModel.MaxAvailableInUsePaths = assigner.IntValue;
    }

    private void updateNumOfEngagedInUsePaths(object sender, EventArgs e)
    {
      var assigner = sender as IntAssignerControlViewModel;
      if (assigner == null)
      {
        return;
      }

      this.PathsUsageStatisticsViewModel.NumOfEngagedInUsePaths = assigner.IntValue;
    }

    public void RefreshUsageStatistics(BackingDataPathPoolViewModel backingDataProcessingTypeViewModel)
    {
      // Reads from the passed-in backing object, not from the one subscribed to in the
      // constructor. Both the DSP maximum and in-use count setters recompute the percentage, so it
      // is consistent after these four assignments whichever input changed.
      this.PathsUsageStatisticsViewModel.MaxAvailableDspPaths = backingDataProcessingTypeViewModel.MaxAvailableDspPaths.IntValue;
      this.PathsUsageStatisticsViewModel.MaxAvailableInUsePaths = backingDataProcessingTypeViewModel.MaxAvailableInUsePaths.IntValue;
      this.PathsUsageStatisticsViewModel.NumOfEngagedInUsePaths = backingDataProcessingTypeViewModel.NumOfEngagedInUsePaths.IntValue;
      this.PathsUsageStatisticsViewModel.NumOfEngagedDspPaths = backingDataProcessingTypeViewModel.NumOfEngagedDspPaths.IntValue;
    }
  }
}
