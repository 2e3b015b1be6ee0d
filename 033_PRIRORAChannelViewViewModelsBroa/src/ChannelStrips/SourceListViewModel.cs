using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// The source list view model extends the generic assigner control view model.
    /// </summary>
    /// <seealso cref="PRIRORA.UIFramework.Assigner.AssignerControlViewModel" />
    public class SourceListViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Stays null until the Sources setter is given a list.
        /// </summary>
        private List<Tuple<int, string >> sources;

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceListViewModel"/> class.
        /// </summary>
        public SourceListViewModel()
        {
            sources = null;
        }

        // .:: Properties
        /// <summary>
        /// Gets or sets the sources.
        /// </summary>
        /// <value>
        /// The sources.
        /// </value>
        public List<Tuple<int, string>> Sources
        {
            get
            {
                return sources;
            }
            set
            {
                // Quit early if there was no change
                if (Equals(value, sources))
                {
                    return;
                }

                sources = value;
                OnPropertyChanged("Sources");
                // PropertyChanged is raised first, then ListChanged, so bindings are updated
                // before listeners react to the new list.
                OnListChanged();
            }
        }
        /// <summary>
        /// Left empty on purpose: incoming display values do not change the source list, which is
        /// only set through Sources.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs e)
        {
        }

        // .:: Events
        /// <summary>
        /// Occurs when the list is updated.
        /// </summary>
        public event EventHandler ListChanged;

        /// <summary>
        /// Raises the <see cref="ListChanged"/> event.
        /// </summary>
        protected virtual void OnListChanged()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot lead to a null reference.
            EventHandler handler = ListChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
