/*
 * Exports a shared MEF server bootstrap component built on InitComponentImporter of
 * IOfflineConfigServiceCallback, the contract the config elements export. Its private importing
 * constructor does nothing except trace its construction.
 */
namespace PRIRORA.BroadcastOfflineConfig
{
  using System.ComponentModel.Composition;

  using global::BroadcastOfflineConfig;

  using OfflineConfig.Network;

  using UtilsLib.Platform.Composition;

  [Export(typeof(IServerBootstrapComponent))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class OfflineConfigClientsInitialiser : InitComponentImporter<IOfflineConfigServiceCallback>, IServerBootstrapComponent
  {
    [ImportingConstructor]
    private OfflineConfigClientsInitialiser()
    {
      TraceConstruction();
    }

    public void TraceConstruction()
    {
      this.TraceConstructionExtension();
    }
  }
}
