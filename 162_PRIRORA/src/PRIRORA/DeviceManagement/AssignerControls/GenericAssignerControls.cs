/*
 * Declares three small contracts for dashboard controls. One takes prepare and value requests for
 * the system display, one exposes a brightness fraction with a change event, and one switches fine
 * adjustment on or off.
 */
using System;

using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A dashboard control which "displays" values on the system display
    /// </summary>
    public interface IDisplayer
    {
        void RequestPrepare(PrepareEventArgs e);
        void RequestDisplayValue(ValueEventArgs e,
            bool? controlTouched = null, uint? msSinceControlInput = null);
    }

    public interface ILedDimmer
    {
        event EventHandler BrightnessFractionChanged;
        double BrightnessFraction { get; }
    }
    
    public interface ISupportsFineAdjust
    {
        void SetFineMode(bool fineMode);
    }
}
