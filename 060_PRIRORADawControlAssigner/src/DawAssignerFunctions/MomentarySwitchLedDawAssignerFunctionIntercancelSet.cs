using System.Collections.Generic;
using PRIRORA.DawControl.Assigner.DawAssignerFunctions;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Class to handle sets of MomentarySwitchLedAssignerFunction sharing common display feature.
    /// As an example this is used for the 8 dynamics functions "Dynamics in".
    /// </summary>
    public class MomentarySwitchLedDawAssignerFunctionIntercancelSet
    {
        #region Fields
        /// <summary>
        /// The set holds strong references for its whole life, and duplicates are not checked.
        /// </summary>
        private readonly List<IntercancellingSwitchLedDawAssignerFunction> m_SwitchFunctions;
        #endregion // Fields

        #region ctor
        public MomentarySwitchLedDawAssignerFunctionIntercancelSet()
        {
            m_SwitchFunctions = new List<IntercancellingSwitchLedDawAssignerFunction>();
        }
        #endregion // ctor

        #region AddSwitchFunction
        public void AddSwitchFunction(IntercancellingSwitchLedDawAssignerFunction functionToAdd)
        {
            m_SwitchFunctions.Add(functionToAdd);
        }
        #endregion // AddSwitchFunction

        public void ActOnFunctionPress(IntercancellingSwitchLedDawAssignerFunction pressedFunction)
        {
            // InjectRelease changes only the released function's own state, not this list, so
            // iterating stays valid.
            foreach (var switchFunction in m_SwitchFunctions)
            {
                // If the assigner function is a sibling of the sender and is currently in
                // a pressed state, force it to be released
                if (switchFunction != pressedFunction && switchFunction.IsPressed())
                {
                    switchFunction.InjectRelease();
                }
            }
        }
    }
}
