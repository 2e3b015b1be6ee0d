/*
 * Presents one numbered bulk I/O channel as a name view model plus a route-names view model, and
 * ties both to assigner controls. The constructor stores the number and builds the children.
 * LoadInScope then creates the name control and the route-names control inside an assigner scope,
 * each labelled with the number. After that, events from the name control decide whether Name may
 * send values back, and they push displayed text into Name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO.Device;
using EventAssignerControl = PRIRORA.AssignerLib.EventAssignerControl;

namespace PRIRORA.ViewModel.IO
{
    public class BulkIoViewModel : PRIRORA.UIFramework.ViewModel, IIo, INotifyPropertyChanged, ILoadsInAssignerScope
    {
        private readonly int _number;
        private NameViewModel _name;
        private RouteNamesAssignerControlViewModel _routeNames;

        public BulkIoViewModel(int number)
        {
            _number = number;
            // Children are created here, so Name and RouteNames are non-null from construction
            // until Dispose clears them.
            InitializeComponent();
        }

        public int Number
        {
            get { return _number; }
        }

        public NameViewModel Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public RouteNamesAssignerControlViewModel RouteNames
        {
            get { return _routeNames; }
            private set { _routeNames = value; }
        }

        void IIo.ApplyDefaultNamePrefix(string namePrefix)
        {
        }

        private void InitializeComponent()
        {
            Name = new NameViewModel {Legend = "Name", GetDefaultValue = GetDefaultName};
            RouteNames = new RouteNamesAssignerControlViewModel();

            AddChildren(Name, RouteNames);
        }

        public void LoadInScope(AssignerScope scope)
        {
            var nameControl = CreateNameAssignerControl(scope);
            nameControl.PrepareChanged += NameControlOnPrepareChanged;
            nameControl.DisplayChanged += NameControlOnDisplayChanged;

            // The leading space is part of the label, so channel 5 gives " Route Names 5" with
            // nothing in front of it.
            RouteNames.BuildAssignerControl(scope, " Route Names " + Number);
        }

        private EventAssignerControl CreateNameAssignerControl(AssignerScope scope)
        {
            return new EventAssignerControl
                (new ControlId(scope.NamePrefix + " Name " + Number, scope.Regularity, scope.Regular, scope.Index));
        }

        private void NameControlOnPrepareChanged(object source, PrepareEventArgs e)
        {
            if (e.InputValid == InputValidity.ValidationRequest)
            {
                // Values are sent through the control that raised the event, captured as source.
                // Once the validation request ends, the else branch removes the delegate, so Name
                // can no longer send.
                Name.RequestSetValue = delegate(string s) { ((AssignerControl)source).Send(new TextValueEventArgs(s)); };
            }
            else
            {
                Name.RequestSetValue = null;
            }
        }

        private void NameControlOnDisplayChanged(object source, ValueEventArgs e)
        {
            var textEventArgs = e as TextValueEventArgs;
            // Display changes carrying any other ValueEventArgs type are ignored.
            if (textEventArgs == null)
            {
                return;
            }

            UpdateUI(() => Name.Display(textEventArgs.TxtValue), false);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Name = null;
                    RouteNames = null;
                }
            }
            finally
            {
                // Runs in finally so the base class is still disposed if clearing the children
                // throws.
                base.Dispose(disposing);
            }
        }

        public static BulkIoViewModel[] BuildRange(int count)
        {
            // Numbers start at 1, so BuildRange(3) yields channels 1, 2 and 3. A count of 0 gives
            // an empty array, and a negative count makes Enumerable.Range throw.
            return Enumerable.Range(1, count).Select(n => new BulkIoViewModel(n)).ToArray();
        }

        private string GetDefaultName()
        {
            // Invariant culture keeps the default name a plain digit string such as "12", whatever
            // the UI locale.
            return Number.ToString(CultureInfo.InvariantCulture);
        }
    }
}
