namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using NetworkTypes;

    /// <summary>
    /// View model for assigner controls that present a list of route names
    /// </summary>
    public sealed class RouteNamesAssignerControlViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// A single shared empty collection is used for invalid output and for null server lists,
        /// so Names is never set to null by this class.
        /// </summary>
        private static readonly ReadOnlyCollection<string> s_emptyCollection = new(new string[0]);
        private ReadOnlyCollection<string> m_names;

        private bool m_any;

        /// <summary>
        /// Gets the <see cref="ReadOnlyCollection{T}"/> of <see cref="string"/> Names presented by the connected assigner control
        /// </summary>
        public ReadOnlyCollection<string> Names
        {
            get => this.m_names;
            private set
            {
                // Any is worked out once here and raised as its own property, because nothing else
                // would notify bindings when it changes.
                this.m_names = value;
                this.m_any = this.m_names.Any();
                this.OnPropertyChanged();
                this.OnPropertyChanged("Any");
            }
        }

        /// <summary>
        /// Gets a value indicating whether there are any names in the Names property
        /// </summary>
        public bool Any => this.m_any;

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            if (e.OutputValid != OutputValidity.Valid)
            {
                this.Names = s_emptyCollection;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is StringListValueEventArgs stringListValueEventArgs)
            {
                List<string> nameList = stringListValueEventArgs.StringListValue;
                this.Names = nameList != null ? new ReadOnlyCollection<string>(nameList) : s_emptyCollection;
            }
        }
    }
}
