namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Windows.Input;
    using NetworkTypes;

    /// <summary>
    /// View Model for Simple Button
    /// </summary>
    public class SimpleButtonViewModel : ViewModel
    {
        /// <summary>
        /// These are public fields rather than events, so any holder can replace or invoke the
        /// handler list, not just add to it.
        /// </summary>
        public EventHandler PressedEvent;
        public EventHandler HeldEvent;

        private bool isChecked;

        private bool isEnabled;

        private LedColourType colour;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleButtonViewModel"/> class
        /// </summary>  
        public SimpleButtonViewModel()
        {
            // Press and Hold ignore the command parameter and only forward to the matching
            // handler; the button itself sends nothing to the network.
            this.PressCommand = new AttachedCommandBehavior.SimpleCommand
                                   {
                                       ExecuteDelegate = this.Press
                                   };

            this.HoldCommand = new AttachedCommandBehavior.SimpleCommand
                                   {
                                       ExecuteDelegate = this.Hold
                                   };
        }

        /// <summary>
        /// Gets or sets the name for the View.
        /// <remarks> This will be displayed as the button's name</remarks>
        /// </summary>
        public string Name { get; set; }        

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SimpleButtonViewModel"/> is checked.
        /// </summary>
        /// <value><c>true</c> if checked; otherwise, <c>false</c>.</value>
        public bool Checked 
        { 
            get => this.isChecked; 
            
            set
            {
                if (value != this.isChecked)
                {
                    this.isChecked = value;
                    this.OnPropertyChanged(nameof(this.Checked));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool Enabled 
        { 
            get => this.isEnabled; 
            
            set
            {
                if (value != this.isEnabled)
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged(nameof(this.Enabled));
                }
            }
        }

        /// <summary>
        /// Gets or sets the colour.
        /// </summary>
        /// <value>The colour.</value>
        public LedColourType Colour 
        {
            get => this.colour;

            set
            {
                if (value != this.colour)
                {
                    this.colour = value;
                    this.OnPropertyChanged(nameof(this.Colour));
                }
            }
        }

        /// <summary>
        /// Gets the press command.
        /// </summary>
        /// <value>The press command.</value>
        public ICommand PressCommand { get; protected set; }

        /// <summary>
        /// Gets the hold command.
        /// </summary>
        /// <value>The hold command.</value>
        public ICommand HoldCommand { get; protected set; }

        /// <summary>
        /// Pressed this instance.
        /// </summary>
        private void OnPressed()
        {
            var handler = this.PressedEvent;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Held this instance.
        /// </summary>
        private void OnHeld()
        {
            // The handler is copied to a local first so that a concurrent unsubscribe cannot null
            // it between the check and the call.
            var handler = this.HeldEvent;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Executes the press command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        private void Press(object parameter)
        {
            this.OnPressed();
        }

        private void Hold(object parameter)
        {
            this.OnHeld();
        }
    }    
}
