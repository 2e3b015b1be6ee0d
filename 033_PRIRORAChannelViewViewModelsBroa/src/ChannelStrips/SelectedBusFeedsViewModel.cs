/*
 * Holds a selection flag and the current bus feed list; both change only through the two public
 * methods, and each raises a change notification only when the value actually changes.
 */
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
  public class SelectedBusFeedsViewModel : UIFramework.ViewModel
  {
    private bool selected;

    private PathBusFeedListViewModel currentSelectedFeedInfo;

    public SelectedBusFeedsViewModel()
    {
    }

    public bool Selected
    {
      get
      {
        return this.selected;
      }

      private set
      {
        // Setting the same value again raises no notification.
        if (value != this.selected)
        {
          this.selected = value;
          this.OnPropertyChanged("Selected");
        }
      }
    }

    public PathBusFeedListViewModel CurrentSelectedFeedInfo
    {
      get
      {
        return this.currentSelectedFeedInfo;
      }

      private set
      {
        // Compared with !=, so passing the same list again raises no notification.
        if (value != this.currentSelectedFeedInfo)
        {
          this.currentSelectedFeedInfo = value;
          this.OnPropertyChanged("CurrentSelectedFeedInfo");
        }
      }
    }

    public void SetFeedList(PathBusFeedListViewModel vm)
    {
      // Callers must pass a list; a null argument fails this assert.
      PriroraAssert.Assert(vm != null);
      this.CurrentSelectedFeedInfo = vm;
    }

    public void SetSelectionState(bool state)
    {
      this.Selected = state;
    }
  }
}
