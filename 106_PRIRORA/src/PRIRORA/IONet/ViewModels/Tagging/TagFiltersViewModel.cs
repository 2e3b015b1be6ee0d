/*
 * Holds the tag filter the user is editing, compares it with the last applied one, and publishes
 * an applied filter through the Applied event. The constructor builds a CustomTagSetViewModel for
 * the selected tags and a TagCloudViewModel over the context's master tag list that targets that
 * set. It then watches the set so that every change recomputes HasPendingChanges. Apply snapshots
 * the tags and the Untagged flag, raises Applied and stores the snapshot, while Undo puts the
 * snapshot back into the set. The four commands only forward to these operations and are created
 * last in the constructor.
 */
using System;
using System.Linq;
using System.Windows.Input;
using PRIRORA.IONet;
using PRIRORA.IONet.ViewModels;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.Severity;
using PRIRORA.UIFramework;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    public class TagFiltersViewModel : ViewModel
    {

        #region Constructor

        public TagFiltersViewModel(TaggingContextViewModel taggingContext, bool enableUntaggedCommand)
        {
            // Kept so RecallUserTags can look up stored tag sets; released in Dispose.
            m_TaggingContext = taggingContext;

            UntaggedCommandEnabled = enableUntaggedCommand;

            // The tag cloud's Target reads CurrentTags inside the same initializer, which works
            // because array elements are evaluated in order, so CurrentTags is assigned before the
            // cloud is built.
            AddChildren(new ViewModel[]
            {
                CurrentTags = new CustomTagSetViewModel(taggingContext),
                TagCloud = new TagCloudViewModel(taggingContext.MasterTagList)
                {
                    Target = CurrentTags
                }
            });
            // Any add, remove or clear on the selected tags recomputes HasPendingChanges, so
            // Undo's clear-then-add and RecallUserTags both update the apply/undo state without
            // extra calls.
            CurrentTags.Tags.CollectionChanged += (sender, e) => UpdateHasPendingChanges();

            //called at the end of the constructor to assure that the constructor is left in an initialized state
            InitializeCommands();
        }

        #endregion Constructor

        #region Operations

        /// <summary>
        /// Adds the tag set stored under number to the current selection without clearing it first;
        /// returns false and changes nothing when the context has no set for that number.
        /// </summary>
        public bool RecallUserTags(int number)
        {
            var userTags = m_TaggingContext.GetUserTags(number);
            if (userTags == null)
                return false;

            CurrentTags.AddTags(userTags);

            return true;
        }


        public void Apply()
        {
            // Copied to an array so the stored snapshot and the filter arguments are not affected
            // by later edits of CurrentTags.
            var tagViewModels = CurrentTags.Tags.ToArray();
            var untaggedChecked = Untagged;

            // When Untagged is checked the tag list is dropped and null is passed, so an untagged
            // filter carries no tags even if some are selected.
            var filterArguments = untaggedChecked
                ? new FilterArguments(null, true)
                : new FilterArguments(tagViewModels, true);

            // The snapshot is stored before Applied is raised, so handlers already see the new
            // baseline.
            m_LastAppliedTags = tagViewModels;
            m_LastUntaggedValue = untaggedChecked;

            OnApplied(new FilterEventArgs(filterArguments));

            // Applying clears the reapply flag; nothing in this class sets it back to true.
            CanBeReapplied = false;
            // Compared with the snapshot just stored, this yields false unless an Applied handler
            // changed the selection or the Untagged flag.
            UpdateHasPendingChanges();
        }

        /// <summary>
        /// Each step below fires UpdateHasPendingChanges, through the collection event and the
        /// Untagged setter, so the pending flag ends up false once the last applied state is
        /// restored. Before the first Apply this leaves an empty selection with Untagged off.
        /// </summary>
        public void Undo()
        {
            CurrentTags.ClearTags();
            CurrentTags.AddTags(m_LastAppliedTags);

            Untagged = m_LastUntaggedValue;
        }


        #endregion Operations

        #region UI

        /// <summary>
        /// An applied untagged filter counts as changed only when Untagged is switched off, and a
        /// newly checked Untagged always counts. Otherwise the tags are compared by count and then
        /// by Uid, ignoring order. Example: applied Uids {3, 7} and current {7, 3} give equal
        /// counts with every Uid found, so false; current {3} gives 1 against 2, so true.
        /// </summary>
        private void UpdateHasPendingChanges()
        {
            bool hasPendingChanges;

            if (m_LastUntaggedValue)
            {
                hasPendingChanges = !Untagged;
            }
            else if (Untagged)
            {
                hasPendingChanges = true;
            }
            else if (m_LastAppliedTags.Length != CurrentTags.Tags.Count)
            {
                hasPendingChanges = true;
            }
            else
            {
                // With equal counts it is enough to look for an applied Uid missing from the
                // current set; tags that are not global tags all report Uid -1 and so match one
                // another.
                hasPendingChanges = m_LastAppliedTags
                    .Select(tag => tag.Uid)
                    .Any(uid => !CurrentTags.Tags.Select(tag => tag.Uid).Contains(uid));
            }

            HasPendingChanges = hasPendingChanges;
        }

        private void OnApplied(FilterEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            var handler = Applied;

            if (handler != null)
                handler(this, e);
        }


        private void InitializeCommands()
        {
            // The command parameter is unboxed to int, so the binding must pass an int; any other
            // value throws.
            RecallUserTagsCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = parameter => RecallUserTags((int) parameter)
            };

            ToggleUntaggedCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = parameter => Untagged = !Untagged
            };

            ApplyCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = parameter => Apply()
            };

            UndoCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = parameter => Undo()
            };
        }


        #region Properties

        public event EventHandler<FilterEventArgs> Applied;

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public ICommand RecallUserTagsCommand
        {
            get { return m_RecallUserTagsCommandBacking; }
            private set { m_RecallUserTagsCommandBacking = value; }
        }

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public ICommand ToggleUntaggedCommand
        {
            get { return m_ToggleUntaggedCommandBacking; }
            private set { m_ToggleUntaggedCommandBacking = value; }
        }

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public ICommand ApplyCommand
        {
            get { return m_ApplyCommandBacking; }
            private set { m_ApplyCommandBacking = value; }
        }

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public ICommand UndoCommand
        {
            get { return m_UndoCommandBacking; }
            private set { m_UndoCommandBacking = value; }
        }

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public CustomTagSetViewModel CurrentTags
        {
            get { return m_CurrentTagsBacking; }
            set { m_CurrentTagsBacking = value; }
        }

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public TagCloudViewModel TagCloud
        {
            get { return m_TagCloudBacking; }
            set { m_TagCloudBacking = value; }
        }

        /// <summary>
        /// Read/write-property saying whether the untagged terms should be fetched, or the filters applied.
        /// </summary>
        public bool Untagged
        {
            get { return m_UntaggedBacking; }
            set
            {
                // Setting the same value returns early, so neither a change notification nor a
                // recompute happens.
                if (m_UntaggedBacking == value)
                    return;

                m_UntaggedBacking = value;
                OnPropertyChanged();

                // Recomputed after the notification so the apply/undo state follows every toggle,
                // including those from ToggleUntaggedCommand and Undo.
                UpdateHasPendingChanges();
            }
        }

        /// <summary>
        /// Read/write-property to make the apply/undo buttons show if there are new selections.
        /// </summary>
        public bool HasPendingChanges
        {
            get { return m_HasPendingChangesBacking; }
            set
            {
                if (m_HasPendingChangesBacking == value)
                    return;

                m_HasPendingChangesBacking = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// If the user closes this panel with auto apply setting on it will be queued for being reapplied
        /// once this panel is becoming visible again.
        /// </summary>
        public bool CanBeReapplied
        {
            get { return m_CanBeReappliedBacking; }
            set
            {
                if (m_CanBeReappliedBacking == value)
                    return;

                m_CanBeReappliedBacking = value;
                OnPropertyChanged();
            }
        }

        public bool UntaggedCommandEnabled
        {
            // Set once in the constructor from enableUntaggedCommand; the setter is private.
            get { return m_UntaggedCommandEnabledBacking; }
            private set { m_UntaggedCommandEnabledBacking = value; }
        }
        #endregion Properties

        #endregion UI



        #region Dispose

        /// <summary>
        /// Drops the references to the context and the applied snapshot when disposing explicitly;
        /// the finally block lets the base class dispose its own state even if that code throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    m_TaggingContext = null;
                    m_LastAppliedTags = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion Dispose

        #region Data members

        private TaggingContextViewModel m_TaggingContext;
        /// <summary>
        /// Starts as an empty array rather than null so UpdateHasPendingChanges and Undo work
        /// before the first Apply.
        /// </summary>
        private TagViewModel[] m_LastAppliedTags = new TagViewModel[0];
        /// <summary>
        /// Untagged value captured at the last Apply; false until then.
        /// </summary>
        private bool m_LastUntaggedValue;

        private bool m_UntaggedBacking;
        private bool m_HasPendingChangesBacking;
        private bool m_CanBeReappliedBacking;

        private ICommand m_RecallUserTagsCommandBacking;
        private ICommand m_ToggleUntaggedCommandBacking;
        private ICommand m_ApplyCommandBacking;
        private ICommand m_UndoCommandBacking;
        private CustomTagSetViewModel m_CurrentTagsBacking;
        private TagCloudViewModel m_TagCloudBacking;
        private bool m_UntaggedCommandEnabledBacking;

        #endregion Data members
    }
}
