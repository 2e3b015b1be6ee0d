/*
 * Makes a group of functions take on the base colour of one leading function. The constructor
 * creates an EventAssignerControl for the leader, registers it through the global assigner at the
 * given location, and subscribes to its PrepareChanged event. Each later prepare of the leader
 * pushes its BaseColour to every follower.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Modifiers
{
  public class BaseColourFollowModifier
  {
    #region Fields

    private readonly AssignerFunction[] m_colourFollowingFunctions;

    #endregion

    #region Constructor

    public BaseColourFollowModifier(AssignerFunction[] colourFollowingFunctions,
      string colourLeadingFunctionName, AssignerRegularity colourLeadingfunctionRegularity,
      int colourLeadingFunctionRegular,
      int colourLeadingFunctionIndex, AssignerFunctionLocation colourLeadingFunctionLocation)
    {
      m_colourFollowingFunctions = colourFollowingFunctions;

      // The control name is the leading function name plus ".Control", for example
      // "Fader.Control".
      EventAssignerControl assigner = new EventAssignerControl(colourLeadingFunctionName + ".Control", colourLeadingfunctionRegularity, colourLeadingFunctionRegular, colourLeadingFunctionIndex);
      var functionId = new FunctionId(colourLeadingFunctionName, colourLeadingfunctionRegularity, colourLeadingFunctionRegular, colourLeadingFunctionIndex);
      Assigner.TheAssigner.AssignById(assigner, functionId, colourLeadingFunctionLocation);

      assigner.PrepareChanged += OnLeadingPrepareChanged;
    }

    #endregion

    #region Methods

    private void OnLeadingPrepareChanged(object sender, PrepareEventArgs e)
    {
      // Followers are updated in array order; an empty array means the event has no effect.
      foreach (var colourFollowingFunction in m_colourFollowingFunctions)
      {
        colourFollowingFunction.SetBaseColour(e.BaseColour, true);
      }
    }

    #endregion
  }
}
