/*
 * Holds one output-select view model for each solo channel of a solo bus, plus a header label
 * built from the bus's header name. LoadInScope hands the scope to each channel in order.
 */
using System.Collections.ObjectModel;

using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.SoloMeters
{
  public class SoloOutputSelectorViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
  {
    public SoloOutputSelectorViewModel(SoloBusViewModel.SoloBus soloBus, int numOfSoloChannels)
    {
      // The bus header name with " OUTPUT SELECT" appended.
      m_headerLabelText = SoloBusViewModel.GetSoloBusHeaderName(soloBus) + HEADER_POST_NAME;
      var channels = new SoloOutputViewModel[numOfSoloChannels];
      // Channel numbers run from 1 and are stored one slot lower, so four channels get numbers 1
      // to 4 at indices 0 to 3. A count of zero leaves the collection empty.
      for (int i = 1; i <=numOfSoloChannels; i++)
      {
        channels[i-1] = new SoloOutputViewModel(soloBus, i);
      }

      SoloChannels = new ReadOnlyCollection<SoloOutputViewModel>(channels);
    }

    public string HeaderLabelText
    {
      get
      {
        return m_headerLabelText;
      }
    }

    public ReadOnlyCollection<SoloOutputViewModel> SoloChannels
    {
      get
      {
        return m_soloChannels;
      }
      private set
      {
        m_soloChannels = value;
      }
    }

    public void LoadInScope(AssignerScope assignerScope)
    {
      foreach (var soloChannel in SoloChannels)
      {
        soloChannel.LoadInScope(assignerScope);
      }
    }

    private const string HEADER_POST_NAME = " OUTPUT SELECT";
    private readonly string m_headerLabelText;
    private ReadOnlyCollection<SoloOutputViewModel> m_soloChannels;
  }

  
}
