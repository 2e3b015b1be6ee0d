/*
 * Wraps one solo channel's select button. The button is bound to an assigner control named
 * "OutputSelector", numbered by the channel and prefixed by the bus's control prefix.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.SoloMeters
{
  public class SoloOutputViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
  {
    public SoloOutputViewModel(SoloBusViewModel.SoloBus associatedBus, int channelNumber)
    {
      m_bus = associatedBus;
      m_channelNumber = channelNumber;
      m_channelSelectButton = new LedSwitchAssignerControlViewModel();
    }

    public LedSwitchAssignerControlViewModel ChannelSelectButton
    {
      get
      {
        return m_channelSelectButton;
      }
    }

    public void LoadInScope(AssignerScope assignerScope)
    {
      // The incoming scope is ignored. A new numeric scope with Regular 1 and Index set to the
      // channel number is built, so the binding depends only on the bus and the channel number.
      ChannelSelectButton.BuildAssignerControl(new AssignerScope
        {
          Regularity = NetworkTypes.AssignerRegularity.Numeric,
          Regular = 1,
          Index = m_channelNumber,
          NamePrefix = SoloBusViewModel.GetSoloBusControlPrefix(m_bus)
        },
        "OutputSelector");
    }

    private readonly SoloBusViewModel.SoloBus m_bus;
    private readonly int m_channelNumber;

    private readonly LedSwitchAssignerControlViewModel m_channelSelectButton;
  }
}
