/*
 * A page navigation entry that also carries a numeric page id, with every value given at
 * construction. Each value passes through its notifying setter.
 */
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework.Assigner
{
    public class OverviewPageViewModel : PageNavigationViewModel
    {
        private int _pageId;
        
        public OverviewPageViewModel(string name, int pageId, bool exists, bool isSelectable, bool isSelected,
                                     SimpleCommand selectCmd) : base(selectCmd)
        {
            Name = name;
            PageId = pageId;
            Exists = exists;
            IsSelectable = isSelectable;
            IsSelected = isSelected;
        }
        
        /// <summary>
        /// Notifies only when the id actually changes.
        /// </summary>
        public int PageId
        {
            get => _pageId;
            set
            {
                if (_pageId == value)
                {
                    return;
                }

                _pageId = value;
                OnPropertyChanged(nameof(PageId));
            }
        }
    }
}
