/*
 * Builds the mix pass manager screen from eight child view models and keeps them in step through
 * events. A highlight change in the list goes to the commands and picks which pass's notes are
 * shown. A check change goes to the commands. Edit mode in the commands turns list checking on or
 * off, and a new current pass id is pushed back into the list. LoadInScope builds named assigner
 * controls for seven of the children, then loads every scoped child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public class MixPassManagerViewModel :
        ContainerViewModel,
        ILoadsInAssignerScope
    {
        public MixPassManagerViewModel()
        {
            // Each field is assigned inside the AddChildren call, so every child is stored and
            // registered in one step. The subscriptions below need these fields to be set already.
            AddChildren(
                autoEnable = new LedSwitchAssignerControlViewModel(),
                notes = new MixPassNotesCacheViewModel(),
                mixPasses = new MixPassListViewModel(),
                storeMix = new LedSwitchAssignerControlViewModel(),
                revert = new LedSwitchAssignerControlViewModel(),
                currentPass = new MixPassIdNameAndDateViewModel(),
                revertPass = new MixPassIdNameAndDateViewModel(),
                commands = new MixPassCommandsViewModel());

            MixPasses.HighlightedMixPassIdsChanged += HighlightedMixPassIdsChangedHandler;
            MixPasses.CheckedMixPassIdsChanged += CheckedMixPassIdsChangedHandler;
            Commands.EditModeOnChanged += EditModeOnChangedHandler;
            CurrentPass.IdChanged += CurrentMixPassIdChangedHandler;
        }

        /// <summary>
        /// Fixed keyboard titles for storing and for renaming a mix.
        /// </summary>
        public string StoreMixAsKeyboardTitle => "Store Mix as:";
        public string RenameMixKeyboardTitle => "Rename Mix as:";

        public LedSwitchAssignerControlViewModel AutoEnable => autoEnable;

        public MixPassNotesCacheViewModel Notes => notes;

        public MixPassListViewModel MixPasses => mixPasses;

        public LedSwitchAssignerControlViewModel StoreMix => storeMix;

        public LedSwitchAssignerControlViewModel Revert => revert;

        public MixPassIdNameAndDateViewModel CurrentPass => currentPass;

        public MixPassIdNameAndDateViewModel RevertPass => revertPass;

        public MixPassCommandsViewModel Commands => commands;

        private void CurrentMixPassIdChangedHandler(
            object sender, EventArgs eventArgs)
        {
            MixPasses.SetCurrentLoadedPassId(CurrentPass.Id);
        }

        private void EditModeOnChangedHandler(object sender, EventArgs eventArgs)
        {
            MixPasses.ChangeCheckAvailable(Commands.EditModeOn);
        }

        private void CheckedMixPassIdsChangedHandler(object sender, EventArgs eventArgs)
        {
            Commands.SetCheckedMixPassIds(MixPasses.CheckedMixPassIds);
        }

        /// <summary>
        /// Only the first highlighted id reaches the notes. Highlighting passes 4 and 9 shows the
        /// notes for 4, and an empty highlight set clears the notes with null.
        /// </summary>
        private void HighlightedMixPassIdsChangedHandler(object sender, EventArgs eventArgs)
        {
            Commands.SetHighlightedMixPassIds(MixPasses.HighlightedMixPassIds);

            if (MixPasses.HighlightedMixPassIds.Any())
                Notes.SetMixPassId(MixPasses.HighlightedMixPassIds.First());
            else
                Notes.SetMixPassId(null);
        }

        /// <summary>
        /// Commands has no entry in this dictionary, so it gets no named assigner control here.
        /// Each string is the name its control is built under.
        /// </summary>
        public void LoadInScope(AssignerScope scope)
        {
            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {AutoEnable, "AutoEnable"},
                {Notes, "MixPassNotes"},
                {MixPasses, "MixPassList"},
                {StoreMix, "StoreMix"},
                {Revert, "LoadRevertMixPass"},
                {CurrentPass, "CurrentPassInfo"},
                {RevertPass, "RevertPassInfo"}
            });

            LoadAllScopedChildren(scope);
        }

        private readonly LedSwitchAssignerControlViewModel
            autoEnable;
        private readonly MixPassNotesCacheViewModel notes;
        private readonly MixPassListViewModel mixPasses;
        private readonly LedSwitchAssignerControlViewModel
            storeMix;
        private readonly LedSwitchAssignerControlViewModel
            revert;
        private readonly MixPassIdNameAndDateViewModel currentPass;
        private readonly MixPassIdNameAndDateViewModel revertPass;
        private readonly MixPassCommandsViewModel commands;
    }
}
