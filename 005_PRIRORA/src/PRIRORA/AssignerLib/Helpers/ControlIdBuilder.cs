/*
 * Builds dotted control names carried together with a regularity, regular and index. AppendName
 * returns a new builder and leaves this one unchanged, so one base builder can serve several
 * children. ToControlId turns the current name plus a final suffix into a ControlId. For example,
 * Name "Mixer" with AppendName("Ch") and then ToControlId("Gain") gives "Mixer.Ch.Gain" with the
 * same regularity, regular and index.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Helpers
{
  public class ControlIdBuilder
  {
    #region Fields

    private const char FullStop = '.';
    private string m_name;
    private AssignerRegularity m_regularity;
    private int m_regular;
    private int m_index;

    #endregion

    #region Properties

    public string Name
    {
      get
      {
        return m_name;
      }

      set
      {
        m_name = value;
      }
    }

    public AssignerRegularity Regularity
    {
      get
      {
        return m_regularity;
      }

      set
      {
        m_regularity = value;
      }
    }

    public int Regular
    {
      get
      {
        return m_regular;
      }

      set
      {
        m_regular = value;
      }
    }

    public int Index
    {
      get
      {
        return m_index;
      }

      set
      {
        m_index = value;
      }
    }

    #endregion

    #region Constructors

    public ControlIdBuilder(string name, AssignerRegularity regularity, int regular, int index)
    {
      Name = name;
      Regularity = regularity;
      Regular = regular;
      Index = index;
    }

    public ControlIdBuilder(ControlIdBuilder other)
    {
      // Copies all four values from the given builder, so later changes to either builder do not
      // affect the other.
      PriroraAssert.Assert(other != null, "You must provide a valid ControlIdBuilder to copy.");

      Name = other.Name;
      Regularity = other.Regularity;
      Regular = other.Regular;
      Index = other.Index;
    }

    #endregion

    #region Methods

    public ControlIdBuilder AppendName(string primaryName)
    {
      return new ControlIdBuilder(AppendToName(primaryName), Regularity, Regular, Index);
    }

    public ControlId ToControlId(string append)
    {
      return new ControlId(AppendToName(append), Regularity, Regular, Index);
    }

    /// <summary>
    /// A null or empty Name returns the suffix alone, so no leading dot appears: "" with "Gain"
    /// gives "Gain". A null suffix with Name "Mixer" gives "Mixer.", because concatenating null
    /// adds nothing.
    /// </summary>
    private string AppendToName(string suffix)
    {
      if (string.IsNullOrEmpty(Name))
      {
        return suffix;
      }

      return Name + FullStop + suffix;
    }

    #endregion
  }
}
