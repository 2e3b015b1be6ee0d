/*
 * Carries one PanDisplayParams with a display-parameter change event; Params stays null until it
 * is assigned.
 */
using System;

namespace PRIRORA.GUIFramework.Assigner
{
    public class PanDisplayParamsEventArgs : EventArgs
    {
        private PanDisplayParams _params;

        public PanDisplayParamsEventArgs()
        {
        }

        public PanDisplayParams Params
        {
            get
            {
                return _params;
            }
            set
            {
                _params = value;
            }
        }
    }
}
