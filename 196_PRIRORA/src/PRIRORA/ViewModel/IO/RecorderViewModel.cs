/*
 * Presents a recorder's rehearse switch and recorder number as two child view models. Edits are
 * forwarded to an IHostsRecorder, and values the host pushes back arrive through DisplayRehearse
 * and DisplayNumber. A static, lock-guarded list holds every live instance, so InUseInstances can
 * report those whose number is not zero. The static InUseInstancesChanged event fires when a
 * number changes or an instance is disposed, and the rehearse switch is marked valid only while a
 * number is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.IO
{
    public sealed class RecorderViewModel : UIFramework.ViewModel
    {
        /// <summary>
        /// Recorder number value meaning no number is assigned; IsInUse compares against it, and
        /// Dispose displays it on teardown.
        /// </summary>
        public const int NotInUse = 0;
        public const string DefaultNotSetLegend = "Not Set";

        private IHostsRecorder host;
        private BoolViewModel rehearseViewModel;
        private RecorderNumberViewModel numberViewModel;

        /// <summary>
        /// Children are created before the instance registers itself, so it joins the shared list
        /// only once Number exists.
        /// </summary>
        public RecorderViewModel(IHostsRecorder host, string notSetLegend = DefaultNotSetLegend)
        {
            this.host = host;
            CreateChildren(notSetLegend);

            lock (instances)
            {
                instances.Add(this);
            }
        }

        /// <summary>
        /// Shared by all instances, hence the lock on every access; an instance stays here from
        /// construction until Dispose removes it.
        /// </summary>
        private static readonly List<RecorderViewModel> instances = new List<RecorderViewModel>();
        public static RecorderViewModel[] InUseInstances
        {
            get
            {
                // Returns a snapshot array taken under the lock, so callers can enumerate it while
                // instances are added or removed.
                lock (instances)
                    return instances.Where(recorder => recorder.IsInUse).ToArray();
            }
        }

        private void CreateChildren(string notSetLegend)
        {
            AddChildren(
                Rehearse = new BoolViewModel
                    {
                        RequestSetValue = OnRequestSetRehearse,
                        Legend = "Rhrs",
                        LongLegend = "Rehearse"
                    },
                Number = new RecorderNumberViewModel(notSetLegend)
                    {
                        RequestSetValue = OnRequestSetNumber,
                        Legend = "Num ",
                        LongLegend = "Recorder number"
                    });

            // Every later number change re-evaluates rehearse validity and notifies
            // InUseInstancesChanged listeners; the initial validity is set right below because no
            // event has fired yet.
            Number.ValueChanged += OnNumberValueChanged;

            UpdateRehearseValidity();
        }

        #region Getters and Setters
        public NameViewModel Name
        {
            get { return host.Name; }
        }

        public BoolViewModel Rehearse
        {
            get { return rehearseViewModel; }
            private set { rehearseViewModel = value; }
        }

        public RecorderNumberViewModel Number
        {
            get { return numberViewModel; }
            private set { numberViewModel = value; }
        }

        #endregion

        #region Event Trigger Methods

        private bool IsInUse
        {
            get
            {
                var number = Number;
                // Number is null after Dispose, so a disposed recorder counts as not in use.
                return number != null && number.Value != NotInUse;
            }
        }

        private void UpdateRehearseValidity()
        {
            // Rehearse is marked valid only once a recorder number is assigned, and invalid while
            // no number is set.
            Rehearse.LocalInputValidity = IsInUse ? InputValidity.Valid : InputValidity.Invalid;
        }
        #endregion

        #region Model to ViewModel Event Handlers
        /// <summary>
        /// Called by the host to show a model value; the null check covers calls that arrive after
        /// Dispose has cleared the child.
        /// </summary>
        internal void DisplayRehearse(bool value)
        {
            var rehearse = Rehearse;
            if (rehearse == null) return;

            rehearse.Display(value);
        }

        internal void DisplayNumber(int value)
        {
            var number = Number;
            if (number == null) return;

            number.Display(value);
        }

        private void OnNumberValueChanged(object sender, EventArgs e)
        {
            UpdateRehearseValidity();
            OnInUseInstancesChanged();
        }
        #endregion

        #region ViewModel to ViewModel Event Handlers
        /// <summary>
        /// Event is raised when this Recorder is no longer needed and will be disposed
        /// </summary>
        public event EventHandler TearingDown;

        private void OnTearingDown()
        {
            var eventHandler = TearingDown;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        internal static event EventHandler InUseInstancesChanged;

        private void OnInUseInstancesChanged()
        {
            var eventHandler = InUseInstancesChanged;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        #endregion
        #region Dispose Method

        /// <summary>
        /// Teardown order: leave the shared list first so InUseInstances no longer returns this
        /// recorder, then show number zero. TearingDown subscribers then react while the children
        /// still exist, after which the children are disposed and cleared. Finally
        /// InUseInstancesChanged is raised, so listeners re-read the list without this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (instances)
                    {
                        instances.Remove(this);
                    }

                    DisplayNumber(NotInUse);

                    OnTearingDown();

                    var rehearse = Rehearse;
                    if (rehearse != null)
                    {
                        rehearse.Dispose();
                        Rehearse = null;
                    }

                    var number = Number;
                    if (number != null)
                    {
                        number.Dispose();
                        Number = null;
                    }

                    host = null;
                    OnInUseInstancesChanged();
                }
            }
            finally
            {
                // The base cleanup sits in finally so it still runs if a handler or a child
                // disposal throws.
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Callback Methods
        /// <summary>
        /// User edits are forwarded to the host rather than stored here; in RecorderHostViewModel
        /// the resulting control change comes back through the Display calls.
        /// </summary>
        private void OnRequestSetRehearse(bool value)
        {
            host.RequestSetRehearseModeState(value);
        }

        private void OnRequestSetNumber(int value)
        {
            host.RequestSetRecorderNumber(value);
        }

        #endregion
    }
}
