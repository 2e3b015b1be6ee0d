using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UIConfig;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
  /// <summary>
  /// Represents the dynamics section in the details window.
  /// </summary>
  public class DynamicsSectionCompGateFilterViewModel : DynamicsSectionFilterViewModel
  {
    /// <summary>
    /// The two constructor arguments are passed straight to the base filter view model, whose code
    /// decides what they mean; the compressor/gate variant differs from the de-esser only in the
    /// first value.
    /// </summary>
    public DynamicsSectionCompGateFilterViewModel() : base(3, 3) { }
  }

  /// <summary>
  /// Represents the dynamics section in the details window.
  /// </summary>
  public class DynamicsSectionDeEsserFilterViewModel : DynamicsSectionFilterViewModel
  {
    /// <summary>
    /// Same base as the compressor/gate filter, with the first argument 2 instead of 3.
    /// </summary>
    public DynamicsSectionDeEsserFilterViewModel() : base(2, 3) { }
  }
}
