/*
 * Holds one talkback input section. It has in/out, trim, trim solo and polarity controls, a family
 * selector, an analogue input control section and mic-amp controls. Loading opens a child scope
 * indexed by Number, builds the direct controls in it, loads the mic-amp controls under a
 * "NetIoInputParams." extension of that scope, and then passes the scope to the scoped children.
 * TalkbackInputDetailsViewModel sets Number to 1 or 2 before loading.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using PRIRORA.IONet.Parameters;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel;
using PRIRORA.TempestUtils;


namespace PRIRORA.ViewModel.Channel
{
    public sealed class TalkbackInputSectionDetailsViewModel :
    ContainerViewModel, ILoadsInAssignerScope
    {
        public TalkbackInputSectionDetailsViewModel()
        {
            AddChildren(
                InOut = new LedSwitchAssignerControlViewModel(),
                Trim  = new SelectableRealAssignerControlData(),
                TrimSolo = new LedSwitchAssignerControlViewModel(),
                Polarity = new LedSwitchAssignerControlViewModel(),
                AnalogueInputControl = new AnalogueInputControlSectionViewModel(null),
                Family = new EnumAssignerControlViewModel<Families>(),
                NetIoInput = new NetIOMicAmpControlsViewModel());
        }

        public EnumAssignerControlViewModel<Families> Family { get; private set; }
        public NetIOMicAmpControlsViewModel NetIoInput { get; private set; }

        /// <summary>
        /// Read only when LoadInScope runs. If it is left unset it is 0, so it has to be set before
        /// loading.
        /// </summary>
        public int Number { get; set; }

        #region Controls
        public LedSwitchAssignerControlViewModel InOut { get; private set; }
        public SelectableRealAssignerControlData Trim { get; private set; }
        public LedSwitchAssignerControlViewModel TrimSolo { get; private set; }
        public LedSwitchAssignerControlViewModel Polarity { get; private set; }
        public AnalogueInputControlSectionViewModel AnalogueInputControl { get; private set; }
        #endregion

        #region ILoadsInAssignerScope Implementation
        public void LoadInScope(
            AssignerScope assignerScope)
        {
            // The index is set in the initializer before any control is built, and the child scope
            // is disposed when loading ends.
            using (var scope = new AssignerScope(assignerScope) { Index = Number })
            {
                scope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        {InOut,    "InOut"},
                        {Trim,     "Trim"},
                        {TrimSolo,     "TrimSolo"},
                        {Polarity, "Polarity"},
                        {Family, "Family"},
                    });

                // The extended scope is disposed as soon as NetIoInput has loaded, and the last
                // step goes back to the plain indexed scope.
                using (var netIoInputScope = scope.Extend("NetIoInputParams."))
                    netIoInputScope.Load(NetIoInput);

                LoadAllScopedChildren(scope);
            }
        }
        #endregion

    }
}
