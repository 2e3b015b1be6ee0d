namespace PRIRORA.ViewModel.IO.Live
{
    using System;
    using PRIRORA.NetworkTypes;
    using PRIRORA.ViewModel.SystemCapabilities;
    using PRIRORA.UIFramework;

    /// <summary>
    /// Provides a view on the local (BNC and Dante) I/O
    /// </summary>
    public class LocalIOViewModel : ViewModel
    {
        /// <summary>
        /// A single shared instance is created eagerly when the type is first used; the constructor
        /// is private so no other copy exists.
        /// </summary>
        private static readonly LocalIOViewModel k_instance = new LocalIOViewModel();

        private InternalIOViewModel m_internalA;

        private InternalIOViewModel m_internalB;

        private FXLoopViewModel m_fxLoop;

        private DanteBulkIOViewModel m_danteBulkIo;

        private string m_bannerImagePath = null;

        /// <summary>
        /// Prevents a default instance of the <see cref="LocalIOViewModel"/> class from being created.
        /// </summary>
        private LocalIOViewModel()
            : base()
        {
            // Interfaces A and B share one view model type and are told apart only by the MADI
            // interface given to each; the FX loop is always standalone.
            AddChildren(
                this.InternalA = new InternalIOViewModel(MadiInterface.A),
                this.InternalB = new InternalIOViewModel(MadiInterface.B),
                this.FXLoop = new FXLoopViewModel(Redundancy.RedundancyRank.Standalone),
                this.DanteBulkIO = new DanteBulkIOViewModel());

            // The handler is attached to a longer-lived singleton and is never detached in the
            // code shown, so this instance stays reachable for as long as that model view model
            // does.
            ModelViewModel.Instance.CurrentChanged += ChangeModel;

            // The banner is set once from the current model at creation, since the event only
            // reports later changes.
            SetImagePath(ModelViewModel.Instance.Current);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static LocalIOViewModel Instance { get { return k_instance; } }

        /// <summary>
        /// Gets the local I/O
        /// </summary>
        /// <value>
        /// The local Internal I/O.
        /// </value>
        public InternalIOViewModel InternalA { get { return m_internalA; } private set { m_internalA = value; } }

        /// <summary>
        /// Gets the redundant internal I/O 
        /// </summary>
        /// <value>
        /// The redundant internal I/O.
        /// </value>
        public InternalIOViewModel InternalB { get { return m_internalB; } private set { m_internalB = value; } }

        /// <summary>
        /// Gets the loop configuration.
        /// </summary>
        /// <value>
        /// The loop configuration.
        /// </value>
        public FXLoopViewModel FXLoop { get { return m_fxLoop; } private set { m_fxLoop = value; } }

        /// <summary>
        /// Gets the Dante bulk I/O.
        /// </summary>
        /// <value>
        /// The Dante bulk I/O.
        /// </value>
        public DanteBulkIOViewModel DanteBulkIO { get { return m_danteBulkIo; } private set { m_danteBulkIo = value; } }

        /// <summary>
        /// Gets || sets the banner image path.
        /// </summary>
        /// <value>
        /// The banner image path.
        /// </value>
        public string BannerImagePath { get { return m_bannerImagePath; } private set { if (value == m_bannerImagePath) { return; } m_bannerImagePath = value; OnPropertyChanged(); } }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.InternalA = null;
                    this.InternalB = null;
                    this.FXLoop = null;
                    this.DanteBulkIO = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Changes the model changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ChangeModel(object sender, EventArgs e)
        {
            SetImagePath(ModelViewModel.Instance.Current);
        }

        /// <summary>
        /// Sets the path of the image.
        /// </summary>
        /// <param name="model">Active Stage Box Type</param>
        private void SetImagePath(Model model)
        {
            // Models that share hardware share a banner, so HD and Plus variants map to the same
            // folder as their base model.
            switch (model)
            {
                case Model.Type_L100:
                case Model.Type_L100_HD:
                    BannerImagePath = "L100\\Banners\\Local-ban.png";
                    break;

                case Model.Type_L200:
                case Model.Type_L200_HD:
                    BannerImagePath = "L200\\Banners\\Local-ban.png";
                    break;

                case Model.Type_L300:
                    BannerImagePath = "L300\\Banners\\Local-ban.png";
                    break;

                case Model.Type_L350:
                case Model.Type_L350_HD:
                    BannerImagePath = "L350\\Banners\\Local-ban.png";
                    break;

                case Model.Type_L450:
                    // These paths use a lower case file name, unlike the others; on a
                    // case-sensitive file system, the casing must match the file on disk.
                    BannerImagePath = "L450\\Banners\\local-ban.png";
                    break;

                case Model.Type_L500:
                case Model.Type_L500_Plus:
                    BannerImagePath = "L500\\Banners\\Local-IO-ban.png";
                    break;

                case Model.Type_L550:
                case Model.Type_L550_Plus:
                    BannerImagePath = "L550\\Banners\\Local-IO-ban.png";
                    break;

                case Model.Type_L650:
                    BannerImagePath = "L650\\Banners\\local-ban.png";
                    break;

                // An unlisted model leaves the previous banner, or null if none was ever set.
                default:
                    break;
            }
        }
    }
}
