/*
 * Hosts a recorder together with a name, a rehearse LED switch and a recorder number control, all
 * added as children. The constructor connects each control's change event to the recorder, then
 * pushes the control's current value once. When the recorder makes requests through
 * IHostsRecorder, they go through the controls (their commands or RequestSetValue) rather than to
 * the recorder directly. LoadInScope binds the two controls to named entries in an assigner scope,
 * and Dispose clears the references.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO;
using System;
using System.Collections.Generic;

namespace ViewModel
{
    internal class PaneTableRegistryStream : ContainerViewModel, IHostsRecorder, ILoadsInAssignerScope
    {
        #region Private Fields

        private NameViewModel _name;
        private LedSwitchAssignerControlViewModel _rehearse;
        private RealAsIntAssignerControlViewModel _recorderNumber;
        private RecorderViewModel _recorder;
        #endregion Private Fields

        public PaneTableRegistryStream(string name)
        {
            // The assignments inside the call set the fields and Recorder as the children are
            // added. The recorder is given this host and the label "Free Route".
            AddChildren(_name = new NameViewModel(),
                Recorder = new RecorderViewModel(this, "Free Route"),
                _rehearse = new LedSwitchAssignerControlViewModel(),
                _recorderNumber = new RealAsIntAssignerControlViewModel());

            // The handler is attached, then the current value is pushed once so the recorder
            // starts in step without waiting for a first change.
            _recorderNumber.RealAsIntValueChanged += numberControlViewModel_RealAsIntValueChanged;
            Recorder.RebuildXmlFileAndSplitFunction(_recorderNumber.RealAsIntValue);

            _rehearse.BoolLedStateChanged += modeControlViewModel_BoolLedStateChanged;
            // The initial rehearse state goes through DisconnectComponentAndSplitFunction, while
            // later changes go to Recorder.Rehearse.Display in the handler.
            Recorder.DisconnectComponentAndSplitFunction(_rehearse.BoolLedState);

            _name.Display(name);
        }

        #region Recorder

        public RecorderViewModel Recorder
        {
            get { return _recorder; }
            private set { _recorder = value; }
        }
        #endregion Recorder

        #region IHostsRecorder Members

        NameViewModel IHostsRecorder.Name { get { return _name; } }

        void IHostsRecorder.RequestSetRehearseModeState(bool state)
        {
            // Runs the control's on or off command according to the requested state.
            if (state)
                _rehearse.ActualOnCommand.Execute(null);
            else
                _rehearse.ActualOffCommand.Execute(null);
        }

        void IHostsRecorder.RequestSetRecorderNumber(int number)
        {
            _recorderNumber.RequestSetValue(number);
        }
        #endregion IHostsRecorder Members

        void numberControlViewModel_RealAsIntValueChanged(object sender, EventArgs e)
        {
            // The sender is cast with as, so this handler relies on being attached only to the
            // number control.
            var numAssVM = sender as RealAsIntAssignerControlViewModel;
            Recorder.RebuildXmlFileAndSplitFunction(numAssVM.RealAsIntValue);
        }

        void modeControlViewModel_BoolLedStateChanged(object sender, EventArgs e)
        {
            var modeAssVM = sender as LedSwitchAssignerControlViewModel;
            Recorder.Rehearse.Display(modeAssVM.BoolLedState);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Only the rehearse and number controls are bound, under the scope names
            // "RehearseModeState" and "RecorderNumber".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                    {
                                                        {_rehearse, "RehearseModeState"},
                                                        {_recorderNumber, "RecorderNumber"},
                                                    });
        }

        public override string ToString()
        {
            // After Dispose(true) clears _name, this falls back to the base text.
            if (_name == null)
                return base.ToString();
            return $"{_name} Recorder host";
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    _name = null;
                    _rehearse = null;
                    _recorderNumber = null;
                }
            }
            finally
            {
                // Base disposal sits in finally so it runs even if clearing the fields throws.
                base.Dispose(disposing);
            }
        }
    }
}
