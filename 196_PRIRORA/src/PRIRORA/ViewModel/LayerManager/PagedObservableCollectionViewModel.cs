using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.LayerManager
{
    /// <summary>
    /// Items held as pages of a fixed size, one page shown at a time. Enumerating the view model
    /// gives the items of the page shown; <see cref="GoLeft"/> and <see cref="GoRight"/> move
    /// through the pages and stop at the first and last.
    /// </summary>
    public class PagedObservableCollectionViewModel<T> : ContainerViewModel, IEnumerable<T>, INotifyCollectionChanged
        where T : UIFramework.ViewModel
    {
        private int currentPageIndex;

        public PagedObservableCollectionViewModel(int pageCount, int pageSize)
        {
            PageSize = pageSize;
            Collection = new ReadOnlyCollection<Page>(Enumerable.Range(0, pageCount).Select(index => new Page()).ToList());
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>The number of items a page holds.</summary>
        public int PageSize { get; private set; }

        /// <summary>Every page, first to last.</summary>
        public ReadOnlyCollection<Page> Collection { get; private set; }

        /// <summary>The index of the page shown.</summary>
        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            private set
            {
                if (currentPageIndex == value)
                {
                    return;
                }

                currentPageIndex = value;
                OnPropertyChanged(nameof(CurrentPageIndex));
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void GoLeft()
        {
            if (CurrentPageIndex > 0)
            {
                CurrentPageIndex--;
            }
        }

        public void GoRight()
        {
            if (CurrentPageIndex < Collection.Count - 1)
            {
                CurrentPageIndex++;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            IEnumerable<T> items = Collection.Count > 0 ? Collection[CurrentPageIndex] : Enumerable.Empty<T>();
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>One page of items.</summary>
        public class Page : UIFramework.ViewModel, IEnumerable<T>
        {
            public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

            public IEnumerator<T> GetEnumerator()
            {
                return Items.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
