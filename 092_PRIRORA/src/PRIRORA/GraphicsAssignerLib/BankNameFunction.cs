/*
 * Publishes one bank's name as a text display value, sending it at construction and again after
 * qualifying layer changes. Create makes one instance per bank, numbered from 1, and each instance
 * whose layer was found stays referenced by the layer's OnLayerChanged delegate.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib {
    public class BankNameFunction : AssignerFunction {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("BankNameFunction");
        private readonly int _bank;

        private readonly IAssignerLayer _layer;
        
        private readonly bool _longName;

        public BankNameFunction(string layerName, int bank, bool longName)
            : base(layerName + ".BankName", AssignerRegularity.TextDisplay, 0, bank, DisplayAs.String) {
            _bank = bank;
            _layer = Singleton<LayerManager>.Instance.GetLayer(layerName);
            _longName = longName;
            if (_layer != null) {
                SendToDisplays(new TextValueEventArgs(_longName ? _layer.LongBankName(_bank) : _layer.DefaultBankName(_bank)));
                _layer.OnLayerChanged += UpdateBankName;
            }
            else
                Trace.TraceEvent(TraceEventType.Error, 0, "Could not find layer {0}.", layerName);
            
        }

        public static void Create(string layerName, int noBanks, bool longName = false) {
            for (var i = 1; i <= noBanks; i++) {
                new BankNameFunction(layerName, i, longName);
            }
        }

        /// <summary>
        /// Banks are 1-based here, so bank 2 covers entries 16 to 31. The name is resent only when
        /// min is at most first and max is either negative or at least last: (0,-1) and (10,40)
        /// resend it, but (20,25) does not.
        /// </summary>
        private void UpdateBankName(int min, int max) {
            var first = (_bank - 1) * 16;
            var last = first + 16;
            if (min > first)
                return;
            if (max >= 0 && max < last)
                return;
            SendToDisplays(new TextValueEventArgs(_longName ? _layer.LongBankName(_bank) : _layer.DefaultBankName(_bank)));
        }

        protected override void Input(ValueEventArgs e) {
          
        }
    }
}
