using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.ApplicationViewController;
using PRIRORA.ApplicationViewController.Data;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ApplicationViewController.Data
{
    /// <summary>
    /// View model base class for all application views
    /// </summary>
    public abstract class ApplicationViewBaseViewModel: AssignerControlViewModel
    {
        /// <summary>
        /// Fixed at construction; every event sent by a derived view model carries it.
        /// </summary>
        private readonly long uniqueId;

        /// <summary>
        /// Our simple constructor
        /// </summary>
        /// <param name="uniqueId"></param>
        protected ApplicationViewBaseViewModel(long uniqueId)
        {
            this.uniqueId = uniqueId;
        }

        #region source and binding properties

        /// <summary>
        /// The application uniqueId provided by the file system
        /// </summary>
        public long AppUniqueId
        {
            get
            {
                return uniqueId;
            }
        }
        #endregion

    }
}
