using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRORA.AccessControl.ViewModel;
using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.StatusBarLib;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.AccessControl
{
    /// <summary>
    /// Interaction logic for AccessControlEditButtonsView.xaml
    /// </summary>
    public class AccessControlEditButtonsView : UserControl, IComponentConnector
    {
        private AccessControlViewModel _viewModel;
        private bool _pswdTextChanged;
        internal PriroraTextBox NewNameTextBox;
        internal PriroraTextBox RenameInputTextBox;
        internal HoldButton SetPswdButton;
        internal PriroraTextBox PwdNewTextBox;
        internal PriroraTextBox PwdConfirmTextBox;
        private bool _contentLoaded;

        public AccessControlEditButtonsView()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            VirtualKeyboard.KeyboardWindow.Instance.KeyboardClosed += OnKeyboardClosedHandler;
        }

        private void AttachViewModel()
        {
            var viewModel = DataContext as AccessControlViewModel;
            if (viewModel == null || _viewModel != null)
                return;
            _viewModel = viewModel;
            _viewModel.PswdTextFieldChanged += OnPswdTextFieldChanged;
            _viewModel.PswdChangeFinished += PasswordChangeOperationFinished;
        }

        private void DetachViewModel()
        {
            if (_viewModel == null)
                return;
            _viewModel.PswdTextFieldChanged -= OnPswdTextFieldChanged;
            _viewModel.PswdChangeFinished -= PasswordChangeOperationFinished;
            _viewModel = null;
        }

        private void OnDataContextChanged(
          object sender,
          DependencyPropertyChangedEventArgs args)
        {
            DetachViewModel();
            AttachViewModel();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs) => AttachViewModel();

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs) => DetachViewModel();

        private void ShowConfirmPasswordKeyboard() =>
          VirtualKeyboard.KeyboardWindow.ShowKeyboard(PwdConfirmTextBox,
            title: "Please confirm your new password");

        private void OnPswdTextFieldChanged() => _pswdTextChanged = true;

        private void OnKeyboardClosedHandler(object sender, EventArgs e)
        {
            var args = e as BoolValueEventArgs;
            if (args == null)
                return;
            if (!args.BoolValue)
                _pswdTextChanged = false;
            else if (_pswdTextChanged)
                ShowConfirmPasswordKeyboard();
        }

        private void PasswordChangeOperationFinished(object sender, EventArgs eventArgs)
        {
            var boolValueEventArgs = eventArgs as BoolValueEventArgs;
            if (boolValueEventArgs == null)
                return;
            if (boolValueEventArgs.BoolValue)
                StatusBar.SendMessage(new StatusMsgEventArgs("Access Level Password change OK.", MsgAssignerArgs.StatusMessageDuration.Long));
            else
                StatusBar.SendMessage(new ErrorMsgEventArgs("Password didn't match.", MsgAssignerArgs.StatusMessageDuration.Long));
            _pswdTextChanged = false;
        }

        private void UndoButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            dataContext.UndoPendingChanges();
        }

        private void EditButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            dataContext.TableEditActive = !dataContext.TableEditActive;
        }

        private void EditButton_OnIsEnabledChanged(
          object sender,
          DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                return;
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            dataContext.ResetColumnEditActive();
        }

        private void DeleteButton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            dataContext.DeleteAccessLevel();
        }

        private void NewButton_OnClick(object sender, RoutedEventArgs e) =>
          VirtualKeyboard.KeyboardWindow.ShowKeyboard(NewNameTextBox,
            title: "Enter the name for the new access level",
            disableValidation: false);

        private void MoveLeftButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            dataContext.MoveAccessLevel(true);
        }

        private void MoveRightButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            dataContext.MoveAccessLevel(false);
        }

        private void SetPswdButtonn_OnHoldReleased(object sender, RoutedEventArgs e) =>
          VirtualKeyboard.KeyboardWindow.ShowKeyboard(PwdNewTextBox,
            title: "Enter your new password");

        private void RenameButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            string levelNameSelectedForEdit = dataContext.AccessLevelNameSelectedForEdit;
            RenameInputTextBox.Text = levelNameSelectedForEdit;
            VirtualKeyboard.KeyboardWindow.ShowKeyboard(RenameInputTextBox, title: "Rename access level",
              disableValidation: false);
        }

        private void RenameInputTextField_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var dataContext = DataContext as AccessControlViewModel;
            if (dataContext == null)
                return;
            dataContext.RenameAccessLevel(RenameInputTextBox.Text);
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
            System.Uri resourceLocater = new System.Uri("/SetupMenu.Controls.Broadcast;component/accesscontrol/accesscontroleditbuttonsview.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((PriroraButton)(target)).IsEnabledChanged += new DependencyPropertyChangedEventHandler(this.EditButton_OnIsEnabledChanged);
                    ((PriroraButton)(target)).Click += new RoutedEventHandler(this.EditButton_OnClick);
                    return;
                case 2:
                    ((PriroraButton)(target)).Click += new RoutedEventHandler(this.UndoButton_OnClick);
                    return;
                case 3:
                    ((HoldButton)(target)).HoldReleased += new RoutedEventHandler(this.DeleteButton_OnHoldReleased);
                    return;
                case 4:
                    ((PriroraButton)(target)).Click += new RoutedEventHandler(this.NewButton_OnClick);
                    return;
                case 5:
                    this.NewNameTextBox = ((PriroraTextBox)(target));
                    return;
                case 6:
                    ((PriroraButton)(target)).Click += new RoutedEventHandler(this.RenameButton_OnClick);
                    return;
                case 7:
                    this.RenameInputTextBox = ((PriroraTextBox)(target));
                    this.RenameInputTextBox.TextChanged += new TextChangedEventHandler(this.RenameInputTextField_OnTextChanged);
                    return;
                case 8:
                    ((PriroraButton)(target)).Click += new RoutedEventHandler(this.MoveLeftButton_OnClick);
                    return;
                case 9:
                    ((PriroraButton)(target)).Click += new RoutedEventHandler(this.MoveRightButton_OnClick);
                    return;
                case 10:
                    this.SetPswdButton = ((HoldButton)(target));
                    this.SetPswdButton.HoldReleased += new RoutedEventHandler(this.SetPswdButtonn_OnHoldReleased);
                    return;
                case 11:
                    this.PwdNewTextBox = ((PriroraTextBox)(target));
                    return;
                case 12:
                    this.PwdConfirmTextBox = ((PriroraTextBox)(target));
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
