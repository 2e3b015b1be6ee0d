namespace PRIRORA.ViewModel.IO.Device
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using System.ComponentModel;
    using System.Globalization;
    /// <summary>
    /// An I/O module of a device with only a a name.
    /// </summary>
    public abstract class AesIOViewModel : ViewModel, IIo, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the classification of the I/O.
        /// </summary>
        public abstract string Classification { get; }

        /// <summary>
        /// The name starts as the number in the invariant culture, so the default text does not
        /// change with the user's locale.
        /// </summary>
        protected AesIOViewModel(int number)
        {
            // Only alphanumeric input is accepted for the name.
            AddChildren(Name = new NameViewModel
            {
                LocalInputValidity = InputValidity.Alphanumeric
            });

            Name.Display(number.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the name of the I/O.
        /// </summary>
        /// <value>
        /// The name of the I/O.
        /// </value>
        public NameViewModel Name { get; private set; }

        /// <summary>
        /// Gets the route names control view model.
        /// </summary>
        /// <value>
        /// The route names control view model.
        /// </value>
        public RouteNamesAssignerControlViewModel RouteNames { get; internal set; }

        /// <summary>
        /// AES inputs and outputs keep their numeric default names, so the prefix is ignored.
        /// </summary>
        void IIo.ApplyDefaultNamePrefix(string prefix)
        {
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The references are cleared before the base disposal, which runs even if this
                    // block throws.
                    Name = null;
                    RouteNames = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

    /// <summary>
    /// An AES input of a device.
    /// </summary>
    public sealed class AesInputViewModel : AesIOViewModel
    {
        public AesInputViewModel(int number)
            : base(number)
        {
        }

        /// <summary>
        /// Gets the classification of the I/O.
        /// </summary>
        public override string Classification => "Input";
    }

    /// <summary>
    /// An AES output of a device.
    /// </summary>
    public sealed class AesOutputViewModel : AesIOViewModel
    {
        public AesOutputViewModel(int number)
            : base(number)
        {
        }

        /// <summary>
        /// Gets the classification of the I/O.
        /// </summary>
        public override string Classification => "Output";
    }
}
