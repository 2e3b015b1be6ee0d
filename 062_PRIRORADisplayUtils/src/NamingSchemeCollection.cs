using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// An observable collection of NamingScheme objects, with an 'Any' convenience boolean for use in binding.
    /// </summary>
    public class NamingSchemeCollection : ObservableCollection<NamingScheme>
    {
        public NamingSchemeCollection() : base()
        {
        }
        
        public NamingSchemeCollection(IEnumerable<NamingScheme> collection) : base(collection)
        {
        }

        private bool _any = false;
        /// <summary>
        /// This property is used to determine whether or not the collection is empty.
        /// This can then be used in combination with a BooleanToVisibilityConverter to show or hide an MenuItem with Items bound to this collection.
        /// </summary>
        public bool Any
        {
            get
            {
                return _any;
            }
            private set
            {
                // PropertyChanged for Any fires only when emptiness flips, not on every add or
                // remove.
                if (value != _any)
                {
                    _any = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Any"));
                }
            }
        }
    
        /// <summary>
        /// Any is recomputed after every change, including Clear. It is updated after the base
        /// class has raised CollectionChanged, so handlers of that event still see the old Any
        /// value.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            Any = (Count > 0);
        }
    }
}
