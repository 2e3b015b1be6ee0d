/*
 * Binds a RecorderViewModel to two assigner controls, an LED switch for rehearse mode and a
 * real-as-int control for the recorder number. Requests from the recorder reach the controls
 * through the IHostsRecorder members. Control change events are pushed back to the recorder for
 * display, so values travel from recorder to control and back. LoadInScope attaches both controls
 * to an assigner scope under fixed names.
 */
#region Using Directives

using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO;

#endregion

namespace ViewModel
{
    #region Recorder host class : RecorderHostViewModel
    internal class RecorderHostViewModel : ContainerViewModel, IHostsRecorder, ILoadsInAssignerScope
    {
        private NameViewModel name;
        private RecorderViewModel recorder;
        private LedSwitchAssignerControlViewModel rehearseControl;
        private RealAsIntAssignerControlViewModel recorderNumberControl;

        #region Constructor

        public RecorderHostViewModel(string hostName)
        {
            // The recorder gets this host, and "Free Route" as the legend it shows when no number
            // is set.
            AddChildren(name = new NameViewModel(),
                Recorder = new RecorderViewModel(this, "Free Route"),
                rehearseControl = new LedSwitchAssignerControlViewModel(),
                recorderNumberControl = new RealAsIntAssignerControlViewModel()
                );

            // After subscribing, the current control values are displayed once, since the change
            // events only report later changes.
            recorderNumberControl.RealAsIntValueChanged += OnRecorderNumberChanged;
            Recorder.DisplayNumber(recorderNumberControl.RealAsIntValue);

            rehearseControl.BoolLedStateChanged += OnRehearseStateChanged;
            Recorder.DisplayRehearse(rehearseControl.BoolLedState);

            name.Display(hostName);
        }
        #endregion

        #region Getters/Setters

        public RecorderViewModel Recorder
        {
            get { return recorder; }
            private set { recorder = value; }
        }
        #endregion

        #region IHostRecorder Implementation
        NameViewModel IHostsRecorder.Name
        {
            get { return name; }
        }

        void IHostsRecorder.RequestSetRehearseModeState(bool value)
        {
            // Executes the on or off command of the control according to the requested value.
            if (value)
                rehearseControl.ActualOnCommand.Execute(null);
            else
                rehearseControl.ActualOffCommand.Execute(null);
        }

        void IHostsRecorder.RequestSetRecorderNumber(int value)
        {
            // The recorder's display is not updated here; it changes only through
            // OnRecorderNumberChanged when the control raises RealAsIntValueChanged.
            recorderNumberControl.RequestSetValue(value);
        }
        #endregion

        #region Model to ViewModel Event Handlers
        private void OnRecorderNumberChanged(object sender, System.EventArgs e)
        {
            // The cast relies on the sender being the number control this host subscribed to; any
            // other sender would leave control null.
            var control = sender as RealAsIntAssignerControlViewModel;
            Recorder.DisplayNumber(control.RealAsIntValue);
        }
        private void OnRehearseStateChanged(object sender, System.EventArgs e)
        {
            var control = sender as LedSwitchAssignerControlViewModel;
            Recorder.Rehearse.Display(control.BoolLedState);
        }
        #endregion

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each control is paired with the name it is built under in the scope.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { rehearseControl, "RehearseModeState" },
                    { recorderNumberControl, "RecorderNumber" }
                });
        }

        /// <summary>
        /// Gets the string representation of this instance.
        /// </summary>
        public override string ToString()
        {
            if (name == null)
                return base.ToString();

            // Relies on the NameViewModel's own string form for the host name.
            return name + " Recorder host";
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Clearing name makes ToString fall back to the base text after disposal.
                    name = null;
                    rehearseControl = null;
                    recorderNumberControl = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
    #endregion
}
