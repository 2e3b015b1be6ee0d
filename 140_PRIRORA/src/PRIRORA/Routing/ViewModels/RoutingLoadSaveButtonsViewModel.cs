using System;
using System.Windows.Input;
using PRIRORA.UIFramework.FileBrowser;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// The load and save buttons of the patch routing screen: the name offered for a save as is
    /// made, when asked, by <see cref="GetDefaultName"/>.
    /// </summary>
    public class RoutingLoadSaveButtonsViewModel : LoadSaveButtonsViewModel
    {
        public RoutingLoadSaveButtonsViewModel(ICommand load, ICommand save, ICommand saveas)
            : base(load, save, saveas)
        {
        }

        /// <summary>
        /// Makes the name offered for a save as.
        /// </summary>
        public Func<string> GetDefaultName { get; set; }

        public override string DefaultSaveAsFileName
        {
            get { return GetDefaultName != null ? GetDefaultName() : base.DefaultSaveAsFileName; }
        }
    }
}
