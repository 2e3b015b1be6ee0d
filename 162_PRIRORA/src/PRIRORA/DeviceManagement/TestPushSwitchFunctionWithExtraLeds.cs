/*
 * A test push-switch function that owns one child TestPushSwitchFunction per extra LED, named
 * name.LED1, name.LED2 and so on. Setting TestMode, ordering the pane and updating the soak colour
 * are passed on to every child. Each switch press advances m_extraLedIndex through the children,
 * then the main function, then one further step. Input rebuilds the builders according to the
 * current test mode.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
  public class TestPushSwitchFunctionWithExtraLeds : TestPushSwitchFunction
  {
    private readonly int m_numLeds;

    private int m_extraLedIndex;

    private readonly List<TestPushSwitchFunction> m_extraLeds = new List<TestPushSwitchFunction>();

    /// <summary>
    /// A test with one extra LED, as the broadcast channel tile (193) makes it without a count (its other version
    /// passes 1).
    /// </summary>
    public TestPushSwitchFunctionWithExtraLeds(string name, AssignerRegularity regularity, int regular, int index)
      : this(name, regularity, regular, index, 1)
    {
    }

    public TestPushSwitchFunctionWithExtraLeds(string name, AssignerRegularity regularity, int regular, int index, 
      int numExtraLeds) : base(name, regularity, regular, index)
    {
      // With fewer than one extra LED, no children exist and m_numLeds stays 0. Presses then
      // alternate between the main function and an empty step.
      if (numExtraLeds < 1)
      {
        return;
      }

      m_numLeds = numExtraLeds;
      for (var i = 1; i <= numExtraLeds; i++)
      {
        var ledTestSwitch = new TestPushSwitchFunction(name + ".LED" + i, regularity, regular, index);
        m_extraLeds.Add(ledTestSwitch);
      }
    }

    public override TileTestModeType TestMode
    {
      get
      {
        return base.TestMode;
      }
      set
      {
        base.TestMode = value;
        foreach (var extraLed in m_extraLeds)
        {
          extraLed.TestMode = value;
        }
      }
    }

    internal override void OrderPane()
    {
      // Restarts the cycle at the first child. This runs on every TestMode set, because the base
      // setter calls OrderPane.
      m_extraLedIndex = 0;
      base.OrderPane();
      foreach (var extraLed in m_extraLeds)
      {
        extraLed.OrderPane();
      }
    }

    protected override void Input(ValueEventArgs e)
    {
      if (!(e is SwitchValueEventArgs switchValueEventArgs))
      {
        return;
      }
      
      if (switchValueEventArgs.SwitchValue == SwitchEventType.SwitchActive)
      {
        switch (TestMode)
        {
          // With two extra LEDs: index 0 lights only child 0, index 1 only child 1, index 2 only
          // the main function, and index 3 turns everything off.
          case TileTestModeType.CyclingThrough:
          {
            if (m_extraLedIndex < m_numLeds)
            {
              RebuildBuilder(false);
              for (int i = 0; i < m_extraLeds.Count; i++)
              {
                m_extraLeds[i].RebuildBuilder(m_extraLedIndex == i);
              }
            }
            else
            {
              RebuildBuilder(m_extraLedIndex == m_numLeds);
              foreach (var extraLed in m_extraLeds)
              {
                extraLed.RebuildBuilder(false);
              }
            }
              
            break;
          }
            
          // Switches off one item per press in the same order, children first and then the main
          // function. At index m_numLeds + 1 it changes nothing.
          case TileTestModeType.AllOff:
          {
            if (m_extraLedIndex < m_numLeds)
            {
              m_extraLeds[m_extraLedIndex].RebuildBuilder(false);
            }
            else if (m_extraLedIndex == m_numLeds)
            {
              RebuildBuilder(false);
            }
            
            break;
          }
        }

        m_extraLedIndex++;
        // The index runs from 0 to m_numLeds + 1, which is m_numLeds + 2 presses per cycle. Only
        // SwitchActive values advance it.
        if (m_extraLedIndex > m_numLeds + 1)
        {
          m_extraLedIndex = 0;
        }
      }
    }

    public override void UpdateSoakColour(LedColourType colour)
    {
      base.UpdateSoakColour(colour);
      foreach (var extraLed in m_extraLeds)
      {
        extraLed.UpdateSoakColour(colour);
      }
    }
  }
}
