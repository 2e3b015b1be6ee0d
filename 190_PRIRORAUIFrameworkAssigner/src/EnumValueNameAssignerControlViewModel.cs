namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using DisplayUtils;
    using NetworkTypes;

    /// <summary>
    /// An abstract base class for assigner control view models of enums, which passes
    /// their actual values to the user as strings.
    /// </summary>
    public abstract class EnumValueNameAssignerControlViewModel : AssignerControlViewModel, IValueNameDisplayAndSelection
    {
        private string valueName;

        private ReadOnlyObservableCollection<string> validValueNames;

        private EventHandler valueNameChanged;

        private EventHandler validValueNamesChanged;

        private bool selectionEnabled;

        private ICommand requestSetValueCommand;

        /// <summary>
        /// Derived classes map the chosen name to a value and send it.
        /// </summary>
        public abstract void RequestSetValue(string stringValueName);
        
        public EnumValueNameAssignerControlViewModel()
        {
            this.valueName = string.Empty;
            this.validValueNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>());
            this.InitialiseCommands();
            // Selection is enabled only while input is valid; it starts disabled until the first
            // validity change arrives.
            this.InputValidityChanged += this.OnInputValidityChanged;
        }
        
        /// <summary>
        /// Occurs when value name has changed.
        /// </summary>
        public event EventHandler ValueNameChanged
        {
            add => this.valueNameChanged += value; 
            
            remove => this.valueNameChanged -= value;
        }

        /// <summary>
        /// Occurs when valid value names changed.
        /// </summary>
        public event EventHandler ValidValueNamesChanged
        {
            add => this.validValueNamesChanged += value; 
                
            remove => this.validValueNamesChanged -= value;
        }

        private void OnInputValidityChanged(object sender, EventArgs e)
        {
            this.SelectionEnabled = this.InputValid == InputValidity.Valid;

            // SelectionEnabled has a plain private setter, so the notification has to be raised
            // here explicitly.
            this.OnPropertyChanged(nameof(this.SelectionEnabled));
        }

        /// <summary>
        /// Gets the value name.
        /// </summary>
        /// <value>The value name.</value>
        public string ValueName
        {
            get => this.valueName;

            protected set
            {
                // There is no equality check, so assigning the same name still raises both
                // notifications.
                this.valueName = value;

                this.OnPropertyChanged(nameof(this.ValueName));

                this.valueNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the valid value names.
        /// </summary>
        /// <value>The valid value names.</value>
        public ReadOnlyObservableCollection<string> ValidValueNames
        {
            get => this.validValueNames; 
            
            protected set
            {
                // The whole collection is replaced, rather than edited in place, so that listeners
                // are told through the property and event.
                this.validValueNames = value;

                this.OnPropertyChanged(nameof(this.ValidValueNames));

                this.validValueNamesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [selection enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [selection enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool SelectionEnabled
        {
            get => this.selectionEnabled; 
            
            private set => this.selectionEnabled = value;
        }

        /// <summary>
        /// Gets the request set value (string) command.
        /// </summary>
        /// <value>The request set value (string) command.</value>
        public ICommand RequestSetValueCommand
        {
            get => this.requestSetValueCommand; 
            
            protected set => this.requestSetValueCommand = value;
        }

        private void InitialiseCommands()
        {
            this.RequestSetValueCommand = new AttachedCommandBehavior.SimpleCommand
                                              {
                                                  ExecuteDelegate = this.RequestSetValueFromParameter
                                              };
        }

        private void RequestSetValueFromParameter(object parameter)
        {
            var newValue = parameter as string;
            if (newValue == null)
            {
                // Only string parameters are accepted; null or any other type throws instead of
                // being ignored.
                throw new ArgumentException(
                    $"ValueNameAssignerControlViewModel RequestSetValueCommand passed parameter {parameter} which isn't a string.");
            }

            this.RequestSetValue(newValue);
        }
    }
}
