using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using PRIRORA.AccessControl.ViewModel;
using PRIRORA.Severity;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.AccessControl
{
    /// <summary>
    /// Interaction logic for AccessControlView.xaml
    /// </summary>
    public class AccessControlView : UserControl, IComponentConnector, IStyleConnector
    {
        private double _rowHeight;
        private AccessControlViewModel _viewModel;
        internal PriroraTextBox PwdEntryPriroraTextBox;
        internal DataGrid FeatureDataGrid;
        internal DataGrid ApplicationDataGrid;
        internal HoldButton ApplyButton;
        private bool _contentLoaded;

        public AccessControlView()
        {
            InitializeComponent();

            if (Resources.Contains("AccessControlRowHeight"))
                _rowHeight = (double)Resources["AccessControlRowHeight"];

            new AccessControlDataTemplateSelector();

            DataContextChanged += AccessControlCustomColumn_DataContextChanged;
        }

        private static readonly SeverityTraceSource s_trace = new GUIUtils.HelperClasses.GuiSeverityTraceSource("AccessControlLevelsView");

        private void AccessControlCustomColumn_DataContextChanged(
          object sender,
          DependencyPropertyChangedEventArgs e)
        {
            DetachViewModel();
            AttachViewModel();
            UpdateDataGridSources();
        }

        private void DetachViewModel()
        {
            if (_viewModel == null)
                return;
            _viewModel.DataTableChanged -= DataTableChanged;
            _viewModel = null;
        }

        private void AttachViewModel()
        {
            if (_viewModel == null && DataContext is AccessControlViewModel dataContext)
            {
                dataContext.DataTableChanged += DataTableChanged;
                _viewModel = dataContext;
                if (dataContext.AccessLevelsDetailsTable != null)
                {
                    RebuildDataGrid();
                    UpdateLayout();
                }
            }
        }

        private void DataTableChanged(
          object sender,
          AccessControlDataTableEventArgs eventArgs)
        {
            var dataTableEvent = eventArgs.AccessControlDataTableEvent;
            switch (dataTableEvent)
            {
                case AccessControlDataTableEventArgs.DataTableEvent.Loaded:
                    RebuildDataGrid();
                    break;
                case AccessControlDataTableEventArgs.DataTableEvent.ColumnAdded:
                    AddColumnToDataGrid(eventArgs.ColumnName);
                    break;
                case AccessControlDataTableEventArgs.DataTableEvent.ColumnDeleted:
                    RemoveColumnFromDataGrid(eventArgs.ColumnName);
                    break;
                case AccessControlDataTableEventArgs.DataTableEvent.ColumnMoved:
                    MoveColumnInDataGrid(eventArgs.ColumnName, eventArgs.ColumnMovedLeft);
                    break;
                case AccessControlDataTableEventArgs.DataTableEvent.ColumnRenamed:
                    RenameColumnInDataGrid(eventArgs.OldColumnName, eventArgs.ColumnName);
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "DataTableChanged: Unknown table changed event '" + eventArgs.AccessControlDataTableEvent + "'.");
                    break;
            }

            UpdateDataGridSources();
            FeatureDataGrid.UpdateLayout();
            ApplicationDataGrid.UpdateLayout();
        }

        private void RebuildDataGrid()
        {
            int tickCount = Environment.TickCount;
            if (DataContext is AccessControlViewModel dataContext)
            {
                ApplicationDataGrid.Columns.Clear();
                FeatureDataGrid.Columns.Clear();
                foreach (DataColumn column in dataContext.AccessLevelsDetailsTable.Columns)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "RebuildDataGrid: Adding column name '" + column.ColumnName + "'.");
                    Binding binding = new Binding(column.ColumnName);

                    AcvCustomBoundColumn applicationViewColumn = new AcvCustomBoundColumn()
                    {
                        Binding = binding,
                        Width = DataGridLength.SizeToCells,
                        TemplateName = "MyTemplateSelector",
                        ColumnName = column.ColumnName
                    };
                    ApplicationDataGrid.Columns.Add(applicationViewColumn);

                    AcvCustomBoundColumn featureViewColumn = new AcvCustomBoundColumn()
                    {
                        Binding = binding,
                        Width = DataGridLength.SizeToCells,
                        TemplateName = "MyTemplateSelector",
                        ColumnName = column.ColumnName
                    };
                    FeatureDataGrid.Columns.Add(featureViewColumn);
                }
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"RebuildDataGrid took - {Environment.TickCount - tickCount}.");
        }

        private void AddColumnToDataGrid(string columnName)
        {
            if (DataContext is AccessControlViewModel dataContext)
            {
                DataColumn column = dataContext.AccessLevelsDetailsTable.Columns[columnName];
                Binding binding = new Binding(column.ColumnName);

                AcvCustomBoundColumn featureViewColumn = new AcvCustomBoundColumn()
                {
                    Binding = binding,
                    Width = DataGridLength.SizeToCells,
                    TemplateName = "MyTemplateSelector",
                    ColumnName = column.ColumnName
                };
                FeatureDataGrid.Columns.Add(featureViewColumn);

                AcvCustomBoundColumn applicationViewColumn = new AcvCustomBoundColumn()
                {
                    Binding = binding,
                    Width = DataGridLength.SizeToCells,
                    TemplateName = "MyTemplateSelector",
                    ColumnName = column.ColumnName
                };
                ApplicationDataGrid.Columns.Add(applicationViewColumn);
            }
        }

        private void RemoveColumnFromDataGrid(string columnName)
        {
            for (int index = 0; index < FeatureDataGrid.Columns.Count; ++index)
            {
                if (FeatureDataGrid.Columns[index] is AcvCustomBoundColumn columns && string.Equals(columnName, columns.ColumnName))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "RebuildDataGrid: Removing column '" + columnName + "' named as '" + columns.ColumnName + "'");
                    FeatureDataGrid.Columns.RemoveAt(index);
                    ApplicationDataGrid.Columns.RemoveAt(index);
                    return;
                }
            }
        }

        private void MoveColumnInDataGrid(string columnName, bool moveLeft)
        {
            AcvCustomBoundColumn target = null;
            foreach (var col in FeatureDataGrid.Columns)
            {
                if (col is AcvCustomBoundColumn && string.Equals((col as AcvCustomBoundColumn).ColumnName, columnName))
                {
                    target = (col as AcvCustomBoundColumn);
                    break;
                }
            }

            if (target != null)
            {
                int num = moveLeft ? target.DisplayIndex - 1 : target.DisplayIndex + 1;
                s_trace.TraceEvent(TraceEventType.Information, 0, $"MoveColumnInDataGrid: Moving column '{target.ColumnName}' from {target.DisplayIndex} to {num}");
                target.DisplayIndex = num;
                ApplicationDataGrid.Columns.Single(element => element is AcvCustomBoundColumn && string.Equals((element as AcvCustomBoundColumn).ColumnName, target.ColumnName)).DisplayIndex = num;
                return;
            }
            s_trace.TraceEvent(TraceEventType.Warning, 0, "MoveColumnInDataGrid: column '" + columnName + "' was not found in the grid");
        }

        private void RenameColumnInDataGrid(string oldColumnName, string newColumnName)
        {
            AcvCustomBoundColumn target = null;
            foreach (var col in FeatureDataGrid.Columns)
            {
                if (col is AcvCustomBoundColumn && string.Equals((col as AcvCustomBoundColumn).ColumnName, oldColumnName))
                {
                    target = (col as AcvCustomBoundColumn);
                    break;
                }
            }

            if (target != null)
            {
                target.Binding = new Binding(newColumnName);
                target.ColumnName = newColumnName;
                var applicationView = ApplicationDataGrid.Columns.Single(element => element is AcvCustomBoundColumn && string.Equals((element as AcvCustomBoundColumn).ColumnName, oldColumnName));
                (applicationView as AcvCustomBoundColumn).Binding = new Binding(newColumnName);
                (applicationView as AcvCustomBoundColumn).ColumnName = newColumnName;

                s_trace.TraceEvent(TraceEventType.Information, 0, "ColumnRenamed: Renamed column '" + oldColumnName + "' to '" + newColumnName + "'");
                return;
            }

            s_trace.TraceEvent(TraceEventType.Warning, 0, "ColumnRenamed: column '" + oldColumnName + "' was not found in the grid");
        }

        private void EnableButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!(FeatureDataGrid.DataContext is AccessControlViewModel dataContext) || !(sender is Button button) || !(button.DataContext is AccessLevelTableButtonCell cell))
                return;
            if (!dataContext.RequestActivation(cell.ColumnGuid))
                VirtualKeyboard.KeyboardWindow.ShowKeyboard(PwdEntryPriroraTextBox, title: "Please enter the password");
        }

        private void ApplyButton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is AccessControlViewModel dataContext))
                return;
            dataContext.ApplyChanges();
        }

        private void HandleTouchDown(object sender, TouchEventArgs e) => e.Handled = true;

        private void UpdateDataGridSources()
        {
            if (!(DataContext is AccessControlViewModel dataContext))
                return;
            FeatureDataGrid.Height = _rowHeight * ((dataContext.AccessLevelsDetailsTable?.FeaturesRowStartIdxValue ?? 0) + 1.0);
            ApplicationDataGrid.Margin = new Thickness(2.0, FeatureDataGrid.Height + FeatureDataGrid.Margin.Top, 2.0, 2.0);
            FeatureDataGrid.ItemsSource = dataContext.AccessLevelsDetailsTable?.DefaultView.Cast<DataRowView>().Take(dataContext.AccessLevelsDetailsTable.FeaturesRowStartIdxValue);
            ApplicationDataGrid.ItemsSource = dataContext.AccessLevelsDetailsTable?.DefaultView.Cast<DataRowView>().Skip(dataContext.AccessLevelsDetailsTable.FeaturesRowStartIdxValue);
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/SetupMenu.Controls.Broadcast;component/accesscontrol/accesscontrolview.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 3:
                    this.PwdEntryPriroraTextBox = ((PriroraTextBox)(target));
                    return;
                case 4:
                    this.FeatureDataGrid = ((System.Windows.Controls.DataGrid)(target));
                    return;
                case 5:
                    this.ApplicationDataGrid = ((System.Windows.Controls.DataGrid)(target));
                    return;
                case 6:
                    this.ApplyButton = ((HoldButton)(target));
                    #line 114 "..\..\..\..\Controls.Broadcast\AccessControl\AccessControlView.xaml"
                    this.ApplyButton.HoldReleased += new System.Windows.RoutedEventHandler(this.ApplyButton_OnHoldReleased);
                    #line default
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    #line 139 "..\..\..\..\Controls.Broadcast\AccessControl\AccessControlView.xaml"
                    ((PriroraCheckBox)(target)).TouchDown += new System.EventHandler<System.Windows.Input.TouchEventArgs>(this.HandleTouchDown);
                    #line default
                    break;
                case 2:
                    #line 147 "..\..\..\..\Controls.Broadcast\AccessControl\AccessControlView.xaml"
                    ((PriroraButton)(target)).Click += new RoutedEventHandler(this.EnableButtonClicked);
                    #line default
                    #line 149 "..\..\..\..\Controls.Broadcast\AccessControl\AccessControlView.xaml"
                    ((PriroraButton)(target)).TouchDown += new System.EventHandler<System.Windows.Input.TouchEventArgs>(this.HandleTouchDown);
                    #line default
                    break;
            }
        }
    }

    public class AcvCustomBoundColumn : DataGridBoundColumn
    {
        private string templateName;
        private string colName;
        public AcvCustomBoundColumn()
        {
        }

        public string TemplateName
        {
            get
            {
                return this.templateName;
            }
            set
            {
                this.templateName = value;
            }
        }

        public string ColumnName
        {
            get
            {
                return this.colName;
            }
            set
            {
                this.colName = value;
            }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var newBinding = new Binding(((Binding)(this.Binding)).Path.Path)
            {
                Source = dataItem,
                Mode = BindingMode.TwoWay
            };
            ContentControl contentControl = new ContentControl() { ContentTemplateSelector = (DataTemplateSelector)cell.FindResource(this.TemplateName) };
            contentControl.SetBinding(ContentControl.ContentProperty, newBinding);
            return contentControl;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
