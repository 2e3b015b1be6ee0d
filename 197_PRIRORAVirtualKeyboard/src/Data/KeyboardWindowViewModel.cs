namespace PRIRORA.VirtualKeyboard.Data
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;

    /// <summary>
    /// Virtual keyboard window view model
    /// </summary>
    public class KeyboardWindowViewModel : ContainerViewModel
    {
        /// <summary>
        /// The assigner control for KeyboardInputLanguageCulture
        /// </summary>
        private readonly StringAssignerControlViewModel keyboardInputLanguageCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardWindowViewModel"/> class.
        /// </summary>
        /// <param name="keyboardInputLanguageFuncId">The keyboard input language function id.</param>
        public KeyboardWindowViewModel(NetworkFunctionId keyboardInputLanguageFuncId)
        {
            // Assigning the field inside the call keeps the registered child and the exposed
            // property the same instance.
            this.AddChildren(this.keyboardInputLanguageCulture = new StringAssignerControlViewModel());
            // The setting has Configuration scope and the name "KeyboardInputLanguageCulture".
            this.KeyboardInputLanguageCulture.BuildAssignerControl(
                new AssignerScope { Regularity = AssignerRegularity.Configuration },
                "KeyboardInputLanguageCulture");
            // The control is bound to the given function id only after its scope and name are set.
            this.KeyboardInputLanguageCulture.AssignControlToFunction(keyboardInputLanguageFuncId);
        }

        /// <summary>
        /// Gets the KeyboardInputLanguageCulture.
        /// </summary>
        /// <value>The keyboard input language culture.</value>
        public StringAssignerControlViewModel KeyboardInputLanguageCulture
        {
            get
            {
                return this.keyboardInputLanguageCulture;
            }
        }
    }
}
