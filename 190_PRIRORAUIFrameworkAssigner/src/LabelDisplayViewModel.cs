/*
 * Turns each displayed value into label text, value, unit and name strings that a view binds to.
 * HandlePrepare stores the latest PrepareEventArgs and blanks every string when output is not
 * valid. HandleDisplay then asks BuildDisplayText for a ValueDisplayText, which depends on those
 * stored arguments, and copies its parts into properties whose private setters raise
 * PropertyChanged only on a real change. The label is cut to MaxLabelLength. A lazily created
 * ValueDisplayStringGenerator does most of the formatting and is disposed only if it was ever
 * created.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using DisplayUtils;
    using DisplayUtils.DisplayStrings;
    using JetBrains.Annotations;
    using NetworkTypes;

    /// <summary>
    /// Shows the value of a <see cref="ValueEventArgs"/>.
    /// </summary>
    public class LabelDisplayViewModel : AssignerControlViewModel, IRepresentsNameValue
    {
        /// <summary>
        /// Serves as the effective label length while no length has been set, so Abbreviate then
        /// has no practical limit.
        /// </summary>
        public const int DefaultMaxLength = int.MaxValue;
        private const InputValidity DefaultLabelledFunctionInputValidity = InputValidity.NotApplicable;
        private PrepareEventArgs m_PrepareEventArgs;
        private string m_LabelDisplayText = string.Empty;
        /// <summary>
        /// Stays null until MaxLabelLength is first set. BuildDisplayText passes this raw nullable
        /// to the generator, while Abbreviate gets the int.MaxValue fallback from the property.
        /// </summary>
        private int? m_MaxLabelLength;
        private string m_Value = string.Empty;
        private string m_DisplayUnit = string.Empty;
        private string m_LongName = string.Empty;
        private string m_ShortName = string.Empty;
        private string m_FormatComponent = string.Empty;
        private InputValidity m_LabelledFunctionInputValidity = DefaultLabelledFunctionInputValidity;
        /// <summary>
        /// The factory reads EventAssignerControl only when Value is first accessed, in
        /// BuildDisplayText, not at construction time.
        /// </summary>
        private readonly Lazy<ValueDisplayStringGenerator> m_ValueDisplayStringGenerator;
        private bool m_Disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelDisplayViewModel"/> class.
        /// </summary>
        public LabelDisplayViewModel() : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelDisplayViewModel"/> class.
        /// </summary>
        /// <param name="usingChannelNameOption">
        /// True  =&gt; Uses a channel's name as its display text
        /// False =&gt; Uses a channel's combined label and name strings as its display text.
        /// </param>
        public LabelDisplayViewModel(bool usingChannelNameOption)
        {
            // The channel's combined label and name string is used if usingChannelNameOption is false.
            this.m_ValueDisplayStringGenerator = new Lazy<ValueDisplayStringGenerator>(() => new ValueDisplayStringGenerator(this.EventAssignerControl, usingChannelNameOption));
            // The field already holds an empty string, so the setter returns early here and raises
            // no PropertyChanged.
            this.LabelDisplayText = string.Empty;
        }

        public string LabelDisplayText
        {
            get
            {
                return this.m_LabelDisplayText;
            }

            private set
            {
                if (Equals(value, this.m_LabelDisplayText))
                {
                    return;
                }

                this.m_LabelDisplayText = value;
                this.OnPropertyChanged(nameof(this.LabelDisplayText));
            }
        }

        public string Value
        {
            get
            {
                return this.m_Value;
            }

            private set
            {
                if (this.m_Value == value)
                {
                    return;
                }

                this.m_Value = value;
                this.OnPropertyChanged(nameof(this.Value));
                // ValueChanged fires after PropertyChanged and only when the text actually
                // differs, so subscribers already see the new Value.
                this.OnValueChanged();
            }
        }

        public string DisplayUnit
        {
            get
            {
                return this.m_DisplayUnit;
            }

            private set
            {
                if (value == this.m_DisplayUnit)
                {
                    return;
                }

                this.m_DisplayUnit = value;
                this.OnPropertyChanged(nameof(this.DisplayUnit));
            }
        }

        public int MaxLabelLength
        {
            get
            {
                // For example, before any assignment this returns 2147483647 (int.MaxValue).
                return this.m_MaxLabelLength ?? DefaultMaxLength;
            }

            set
            {
                // The equality check applies only once a value is held, so the first assignment
                // always stores and notifies, even when it equals the int.MaxValue default.
                if (this.m_MaxLabelLength.HasValue && value == this.m_MaxLabelLength.Value)
                {
                    return;
                }

                this.m_MaxLabelLength = value;
                this.OnPropertyChanged(nameof(this.MaxLabelLength));
            }
        }

        public string LongName
        {
            get
            {
                return this.m_LongName;
            }

            private set
            {
                if (this.m_LongName == value)
                {
                    return;
                }

                this.m_LongName = value;
                this.OnPropertyChanged(nameof(this.LongName));
            }
        }

        public string ShortName
        {
            get
            {
                return this.m_ShortName;
            }

            private set
            {
                if (this.m_ShortName == value)
                {
                    return;
                }

                this.m_ShortName = value;
                this.OnPropertyChanged(nameof(this.ShortName));
            }
        }

        public string FormatComponent
        {
            get
            {
                return this.m_FormatComponent;
            }

            private set
            {
                if (this.m_FormatComponent == value)
                {
                    return;
                }

                this.m_FormatComponent = value;
                this.OnPropertyChanged(nameof(this.FormatComponent));
            }
        }

        /// <summary>
        /// Raised after the PropertyChanged for LabelledFunctionInputValidity, whether the change
        /// comes from HandleDisplay or from the public setter.
        /// </summary>
        public event EventHandler LabelledFunctionInputValidityChanged;

        public InputValidity LabelledFunctionInputValidity
        {
            get
            {
                return this.m_LabelledFunctionInputValidity;
            }

            set
            {
                // Setting the same validity again raises neither notification.
                if (this.m_LabelledFunctionInputValidity != value)
                {
                    this.m_LabelledFunctionInputValidity = value;
                    this.OnPropertyChanged(nameof(this.LabelledFunctionInputValidity));

                    // Raise event.
                    this.LabelledFunctionInputValidityChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Kept for BuildDisplayText, which treats a missing or invalid PrepareEventArgs as
            // having nothing to show.
            this.m_PrepareEventArgs = e;

            // Reset the channel information, if the channel cannot be displayed.
            if (this.m_PrepareEventArgs.OutputValid != OutputValidity.Valid)
            {
                // Each string is cleared through its setter, so every one that was non-empty
                // raises its own PropertyChanged.
                this.LabelDisplayText = string.Empty;
                this.Value = string.Empty;
                this.DisplayUnit = string.Empty;
                this.LongName = string.Empty;
                this.ShortName = string.Empty;
                this.FormatComponent = string.Empty;
            }
        }

        protected override void HandleDisplay([NotNull] ValueEventArgs e)
        {
            // Built before any property changes. With no valid PrepareEventArgs, this is just an
            // empty ValueDisplayText.
            var valueDisplayText = this.BuildDisplayText(e);

            // For channels and lists of functions/constants.
            var labelledValue = e as FunctionLabelStringListValueEventArgs;
            // Only FunctionLabelStringListValueEventArgs carries a validity. Every other value
            // resets it to NotApplicable, which raises the change event if it held something else.
            if (labelledValue != null)
            {
                this.LabelledFunctionInputValidity = labelledValue.LabelledFunctionInputValidity;
            }
            else
            {
                this.LabelledFunctionInputValidity = InputValidity.NotApplicable;
            }

            string labelDisplayText;

            // For named channels or numeric/string constants.
            var representsNameValue = valueDisplayText as NameValueDisplayText;
            // Named values fill LongName, ShortName and FormatComponent; any other display text
            // leaves all three empty.
            if (representsNameValue != null)
            {
                labelDisplayText = representsNameValue.BuildLongNameWithFormatSuffix();
                var shortName = representsNameValue.BuildShortNameWithFormatSuffix();
                var formatComponent = representsNameValue.FormatComponent;
                // Only the long label is cut to MaxLabelLength. LongName receives the same cut
                // text, while ShortName is stored as built.
                labelDisplayText = labelDisplayText.Abbreviate(this.MaxLabelLength);
                var value = valueDisplayText.Value;
                var units = valueDisplayText.Units;

                this.LabelDisplayText = labelDisplayText;
                this.Value = value;
                this.DisplayUnit = units;
                this.LongName = labelDisplayText;
                this.ShortName = shortName;
                this.FormatComponent = formatComponent;
            }
            else
            {
                // Without a name, the string form of the whole display text becomes the label.
                labelDisplayText = valueDisplayText.ToString();
                labelDisplayText = labelDisplayText.Abbreviate(this.MaxLabelLength);
                var value = valueDisplayText.Value;
                var units = valueDisplayText.Units;
                var formatComponent = string.Empty;
                var shortName = string.Empty;
                var longName = string.Empty;

                this.LabelDisplayText = labelDisplayText;
                this.Value = value;
                this.DisplayUnit = units;
                this.LongName = longName;
                this.ShortName = shortName;
                this.FormatComponent = formatComponent;
            }
        }

        private ValueDisplayText BuildDisplayText([NotNull] ValueEventArgs value)
        {
            var prepareEventArgs = this.m_PrepareEventArgs;
            // Before the first HandlePrepare, or while output is invalid, no formatting is
            // attempted.
            if (prepareEventArgs == null || prepareEventArgs.OutputValid != OutputValidity.Valid)
            {
                return new ValueDisplayText(string.Empty);
            }

            var regularityRegularValueEventArgs = value as RegularityRegularValueEventArgs;
            if (regularityRegularValueEventArgs != null)
            {
                // D2 pads to at least two digits: a Regular of 7 gives "07", while 123 stays
                // "123".
                return new ValueDisplayText(regularityRegularValueEventArgs.Regular.ToString("D2"));
            }

            // The first call here creates the generator. Because the nullable m_MaxLabelLength is
            // passed, the generator receives null when no maximum has been set.
            return this.m_ValueDisplayStringGenerator.Value.BuildValueDisplayString(value, prepareEventArgs, this.m_MaxLabelLength, false);
        }

        /// <summary>
        /// Notifies subscribers of the <see
        /// cref="ValueChanged" /> event that the <see cref="LabelDisplayViewModel" />'s value has changed.
        /// </summary>
        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // m_Disposed ensures that repeated Dispose calls release the generator at most
                // once.
                if (!this.m_Disposed)
                {
                    // Only dispose if a ValueDisplayStringGenerator has been created.
                    if (disposing && this.m_ValueDisplayStringGenerator.IsValueCreated)
                    {
                        this.m_ValueDisplayStringGenerator.Value?.Dispose();
                    }
                    this.m_Disposed = true;
                }
            }
            finally
            {
                // Runs in finally, so the base class is disposed even if disposing the generator
                // throws.
                base.Dispose(disposing);
            }
        }
    }
}
