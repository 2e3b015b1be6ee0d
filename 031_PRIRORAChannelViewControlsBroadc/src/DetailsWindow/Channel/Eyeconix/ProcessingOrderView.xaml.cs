using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Eyeconix
{
    public class ProcessingOrderView : UserControl, IComponentConnector, IStyleConnector
    {
        private PathProcessingElementsViewModel _dataContext;
        private DragDropGroup _myDragDropGroup;
        internal ProcessingOrderView _myUserControl;
        internal WpfCustomControls.PriroraListBox _orderListBox;
        internal WpfCustomControls.PriroraListBox _procLocationsListBox;
        private bool _contentLoaded;

        public ProcessingOrderView()
        {
            MyDragDropGroup = new DragDropGroup(false) { Name = "ProcessOrderGroup" };
            ProcElementDropCommand = new DropCommand(ExecuteProcElementDrop, CanExecuteProcElementDrop);
            ProcLocationDropCommand = new DropCommand(ExecuteProcLocationDrop, CanExecuteProcLocationDrop);
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public DropCommand ProcElementDropCommand { get; private set; }
        public DropCommand ProcLocationDropCommand { get; private set; }

        public DragDropGroup MyDragDropGroup
        {
            get { return _myDragDropGroup; }
            private set { _myDragDropGroup = value; }
        }

        #region Drop commands

        private bool CanExecuteProcElementDrop(object targetElement, DropCommandArgs sourceElement)
        {
            var context = DataContext as PathProcessingElementsViewModel;
            if (context != null)
            {
                var source = sourceElement.SourceDropCommandParameter is ProcessingOrderElement
                    ? (ProcessingOrderElement)sourceElement.SourceDropCommandParameter
                    : ProcessingOrderElement.NoSetting;
                var target = sourceElement.TargetDropCommandParameter is ProcessingOrderElement
                    ? (ProcessingOrderElement)sourceElement.TargetDropCommandParameter
                    : ProcessingOrderElement.NoSetting;

                return context.ProcessOrder.ValidProcessingElementsForReOrder(source, target);
            }
            return false;
        }

        private void ExecuteProcElementDrop(object targetElement, DropCommandArgs sourceElement)
        {
            var context = DataContext as PathProcessingElementsViewModel;
            if (context != null)
            {
                var source = sourceElement.SourceDropCommandParameter is ProcessingOrderElement
                    ? (ProcessingOrderElement)sourceElement.SourceDropCommandParameter
                    : ProcessingOrderElement.NoSetting;
                var target = sourceElement.TargetDropCommandParameter is ProcessingOrderElement
                    ? (ProcessingOrderElement)sourceElement.TargetDropCommandParameter
                    : ProcessingOrderElement.NoSetting;

                context.ProcessOrder.ReOrderProcessingElements(source, target);
            }
        }

        private void ExecuteProcLocationDrop(object targetElement, DropCommandArgs sourceElement)
        {
            var context = DataContext as PathProcessingElementsViewModel;
            if (context == null) return;

            var targetLocation = sourceElement.TargetDropCommandParameter is PathProcessingLocation
                ? (PathProcessingLocation)sourceElement.TargetDropCommandParameter
                : PathProcessingLocation.Undefined;

            if (sourceElement.SourceDropCommandParameter is ProcessingOrderElement)
            {
                var source = (ProcessingOrderElement)sourceElement.SourceDropCommandParameter;
                context.AssignProcElementToLocation(source, targetLocation);
                return;
            }

            if (sourceElement.SourceDropCommandParameter is PathProcessingLocation)
            {
                var source = (PathProcessingLocation)sourceElement.SourceDropCommandParameter;
                var procElementVm = context.GetProcLocationVmOfProcLocation(source);
                var procElement = procElementVm.AssignedProcessingElem;
                context.AssignProcElementToLocation(procElement, targetLocation);
            }
        }


        private bool CanExecuteProcLocationDrop(object targetElement, DropCommandArgs sourceElement)
        {
            var context = DataContext as PathProcessingElementsViewModel;
            if (context != null)
            {
                var targetLocation = sourceElement.TargetDropCommandParameter is PathProcessingLocation
                    ? (PathProcessingLocation)sourceElement.TargetDropCommandParameter
                    : PathProcessingLocation.Undefined;

                if (sourceElement.SourceDropCommandParameter is ProcessingOrderElement)
                {
                    var source = (ProcessingOrderElement)sourceElement.SourceDropCommandParameter;
                    return context.CanAssignProcElementToLocation(source, targetLocation);
                }

                if (sourceElement.SourceDropCommandParameter is PathProcessingLocation)
                {
                    var source = (PathProcessingLocation)sourceElement.SourceDropCommandParameter;
                    return context.CanReorderProcLocation(source, targetLocation);
                }
            }
            return false;
        }

        #endregion

        #region Drop listener events

        private void PriroraDragDrop_OnDropAborted(object sender, RoutedEventArgs e)
        {
            var context = DataContext as PathProcessingElementsViewModel;
            if (context == null) return;

            var dragDropVm = sender as ContentControl;
            if (dragDropVm == null) return;

            var procLocationElementVm = dragDropVm.DataContext as ProcessingLocationViewModel;
            if (procLocationElementVm == null) return;

            var procElement = procLocationElementVm.AssignedProcessingElem;

            context.AssignProcElementToLocation(procElement, PathProcessingLocation.ProcessOrderInProcessing);
        }


        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UnsubscribeFromDataContext();
            SubscribeToDataContext();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SubscribeToDataContext();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeFromDataContext();
        }

        private void SubscribeToDataContext()
        {
            var context = DataContext as PathProcessingElementsViewModel;
            if (context != null && _dataContext == null)
            {
                context.RefreshDragDropGroupProcessingOrderElementsEvent +=
                    CleanProcessingOrderElementsOnRefreshGroupEvent;
                context.RefreshDragDropGroupProcessingLocationsEvent += CleanProcessingLocationsOnRefreshGroupEvent;

                _dataContext = context;

                CleanProcessingOrderElementsOnRefreshGroupEvent(this, EventArgs.Empty);
                CleanProcessingLocationsOnRefreshGroupEvent(this, EventArgs.Empty);
            }
        }

        private void UnsubscribeFromDataContext()
        {
            // clean resources if any
            if (_dataContext != null)
            {
                _dataContext.RefreshDragDropGroupProcessingOrderElementsEvent -=
                    CleanProcessingOrderElementsOnRefreshGroupEvent;
                _dataContext.RefreshDragDropGroupProcessingLocationsEvent -= CleanProcessingLocationsOnRefreshGroupEvent;
                _dataContext = null;
            }
        }

        private void CleanProcessingOrderElementsOnRefreshGroupEvent(object sender, EventArgs eventArgs)
        {
            if (!MyDragDropGroup.ResetGroupMembersFrameworkElementsOnUnloadEvent)
            {
                MyDragDropGroup.GroupMembers
                    .Where(e => e.DataContext is ReorderableProcessingElementViewModel).ToList()
                    .ForEach(RemoveProcessingOrderElement);
            }
        }

        private void CleanProcessingLocationsOnRefreshGroupEvent(object sender, EventArgs eventArgs)
        {
            if (!MyDragDropGroup.ResetGroupMembersFrameworkElementsOnUnloadEvent)
            {
                MyDragDropGroup.GroupMembers
                    .Where(e => e.DataContext is ProcessingLocationViewModel).ToList()
                    .ForEach(RemoveProcessingLocation);
            }
        }

        #endregion

        #region IComponentConnector, IStyleConnector Members

        /// <summary>
        ///    InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocator =
                new System.Uri(
                    "/ChannelView.Controls.Broadcast;component/detailswindow/channel/eyeconix/processingorderview.xaml",
                    System.UriKind.Relative);

            Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this._myUserControl = ((ProcessingOrderView)(target));
                    return;
                case 3:
                    this._orderListBox = ((WpfCustomControls.PriroraListBox)(target));
                    return;
                case 4:
                    this._procLocationsListBox = ((WpfCustomControls.PriroraListBox)(target));
                    return;
            }
            this._contentLoaded = true;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    ((System.Windows.Controls.ContentControl)(target)).AddHandler(
                        PriroraDragDrop.DropAbortedEvent,
                        new System.Windows.RoutedEventHandler(this.PriroraDragDrop_OnDropAborted));
                    break;
            }
        }

        #endregion

        #region private Methods

        private void RemoveProcessingOrderElement(FrameworkElement obj)
        {
            MyDragDropGroup.RemoveElement(obj);
        }

        private void RemoveProcessingLocation(FrameworkElement obj)
        {
            MyDragDropGroup.RemoveElement(obj);
        }

        #endregion
    }
}
