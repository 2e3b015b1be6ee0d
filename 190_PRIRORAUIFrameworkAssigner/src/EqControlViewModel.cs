/*
 * Builds the view model for an EQ rack control and binds it to an assigner scope. The constructor
 * creates every child view model, registers each through AddChildren, and sizes the band
 * collections from the rack type it is given. The children are switches, knobs, labels, high- and
 * low-pass filter bands, a transfer-function display, an FFT overlay and two collections of band
 * view models. LoadInScope must run after construction because it reads those fields. It registers
 * single controls by name, then loads the filter bands, band collections and display under
 * extended sub-scopes, and finally lets the FFT overlay load itself into the same scope.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;
using PRIRORA.UI.FFTOverlay;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.UtilsLib;
using Utils;

namespace PRIRORA.UIFramework.Assigner
{
   /// <summary>
   /// VM meant to wrap all the relevant pieces of a UI control of the PRIRORA FX D95 style EQ rack.
   /// </summary>
   public class EqControlViewModel : ContainerViewModel, ILoadsInAssignerScope
   {
      // Constants
      private const EffectsRackType DefaultEffectsRackType = EffectsRackType.SE;
      /// <summary>
      /// Lower and upper frequency bounds handed to the graph calculator in the constructor.
      /// </summary>
      const double MinFreq = 17;
      const double MaxFreq = 23000.0;

      #region FilterVMs
      public RealAssignerControlViewModel FreqKnob { get; private set; }
      public RealAssignerControlViewModel GainKnob { get; private set; }
      public RealAssignerControlViewModel QKnob { get; private set; }
      public LedSwitchAssignerControlViewModel SelectFreq { get; private set; }
      public LedSwitchAssignerControlViewModel SelectGain { get; private set; }
      public LedSwitchAssignerControlViewModel SelectQ   { get; private set; }
      public LabelDisplayViewModel FilterButtonLabel { get; private set; }
      public LedSwitchAssignerControlViewModel FilterButtonSwitch1 { get; private set; }
      public LedSwitchAssignerControlViewModel FilterButtonSwitch2 { get; private set; }
      public LedSwitchAssignerControlViewModel FilterButtonSwitch3 { get; private set; }
      /// <summary>
      /// Built in the constructor from FilterButtonSwitch1 to FilterButtonSwitch3, so it shares
      /// those three instances rather than holding copies of them.
      /// </summary>
      public MultiSwitchViewModel FilterButtonMultiSwitch { get; private set; }
      public FftOverlayViewModel FftOverlayVm            { get; private set; }

      #endregion

      public LedSwitchAssignerControlViewModel HPF6dBs { get; private set; }
      public LedSwitchAssignerControlViewModel HPF12dBs { get; private set; }
      public LedSwitchAssignerControlViewModel LPF6dBs { get; private set; }
      public LedSwitchAssignerControlViewModel LPF12dBs { get; private set; }
      public LedSwitchAssignerControlViewModel Page1 { get; private set; }
      public LedSwitchAssignerControlViewModel Page2 { get; private set; }
      public LedSwitchAssignerControlViewModel B1ThumbSelected { get; private set; }
      public LedSwitchAssignerControlViewModel B2ThumbSelected { get; private set; }
      public LedSwitchAssignerControlViewModel B3ThumbSelected { get; private set; }
      public LedSwitchAssignerControlViewModel B4ThumbSelected { get; private set; }

      public MultiEQGraphCalc EqGraphCalc { get; private set; }


      /// <summary>
      /// Counts every band, including the high-pass and low-pass bands. It is set once from the
      /// rack type, and writing it later does not resize Bands or TransferFunction, which read it
      /// only during construction.
      /// </summary>
      public int NumBands { get; set; }


      public LedSwitchAssignerControlViewModel EQInLed { get; private set; }

      public LedSwitchAssignerControlViewModel FilterInLed { get; private set; }

      /// <summary>
      /// PagedBands always holds four band view models, while Bands holds NumBands - 2.
      /// </summary>
      public ReadOnlyObservableCollection<EQBandVm> PagedBands { get; private set; }
      public ReadOnlyObservableCollection<EQBandVm> Bands { get; private set; }

      public FilterBandVm HighPass { get; private set; }
      public FilterBandVm LowPass { get; private set; }

      public EQDisplayViewModel TransferFunction { get; private set; }

      public LabelDisplayViewModel EqFreqLabel { get; private set; }

      public LabelDisplayViewModel EqGainLabel { get; private set; }

      public LabelDisplayViewModel EqQLabel { get; private set; }

      public EffectsRackType EffectType { get; private set; }

      #region Constructor-ish

      /// <summary>
      /// Returns 10 for SSXT and 6 for any other rack type, so SSXT leaves 8 mid bands once the
      /// high-pass and low-pass bands are taken out.
      /// </summary>
      private static int SetupForEffectsRack(EffectsRackType effectsRackType)
      {
         return effectsRackType == EffectsRackType.SSXT ? 10 : 6;
      }

      public EqControlViewModel(EffectsRackType effectsRackType = DefaultEffectsRackType)
      {
         EffectType = effectsRackType;
         // 1 for High Pass, 4 for mid, 1 for Low Pass
         NumBands = SetupForEffectsRack(effectsRackType);
         // The graph calculator spans MinFreq to MaxFreq. It is created before AddChildren and is
         // not registered as a child.
         EqGraphCalc = new MultiEQGraphCalc(MinFreq,
            MaxFreq,
            500,
            7,
            true,
            false,
            180.0);
         // Each property is assigned inside the argument list, so the exposed property and the
         // registered child are the same instance. FilterButtonMultiSwitch comes last because
         // arguments are evaluated left to right and its list reads the three FilterButtonSwitch
         // properties set by earlier arguments.
         AddChildren(
            EQInLed = new LedSwitchAssignerControlViewModel(),
            FilterInLed = new LedSwitchAssignerControlViewModel(),
            TransferFunction = new EQDisplayViewModel(200, NumBands),
            EqFreqLabel = new LabelDisplayViewModel(),
            EqGainLabel = new LabelDisplayViewModel(),
            EqQLabel = new LabelDisplayViewModel(),
            HighPass = new FilterBandVm(),
            LowPass = new FilterBandVm(),
            FreqKnob = new RealAssignerControlViewModel(),
            GainKnob = new RealAssignerControlViewModel(),
            QKnob = new RealAssignerControlViewModel(),
            SelectFreq = new LedSwitchAssignerControlViewModel(),
            SelectGain = new LedSwitchAssignerControlViewModel(),
            SelectQ = new LedSwitchAssignerControlViewModel(),
            FilterButtonLabel = new LabelDisplayViewModel(),
            HPF6dBs = new LedSwitchAssignerControlViewModel(),
            HPF12dBs = new LedSwitchAssignerControlViewModel(),
            LPF6dBs = new LedSwitchAssignerControlViewModel(),
            LPF12dBs = new LedSwitchAssignerControlViewModel(),
            Page1 = new LedSwitchAssignerControlViewModel(),
            Page2 = new LedSwitchAssignerControlViewModel(),
            B1ThumbSelected = new LedSwitchAssignerControlViewModel(),
            B2ThumbSelected = new LedSwitchAssignerControlViewModel(),
            B3ThumbSelected = new LedSwitchAssignerControlViewModel(),
            B4ThumbSelected = new LedSwitchAssignerControlViewModel(),
            FilterButtonSwitch1 = new LedSwitchAssignerControlViewModel(),
            FilterButtonSwitch2 = new LedSwitchAssignerControlViewModel(),
            FilterButtonSwitch3 = new LedSwitchAssignerControlViewModel(),
            FftOverlayVm = new FftOverlayViewModel(),
            FilterButtonMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
            {
               FilterButtonSwitch1,
               FilterButtonSwitch2,
               FilterButtonSwitch3
            })
         );
         // Paged bands are numbered 1 to 4 whatever the rack type.
         AddChildren(PagedBands = Enumerable.Range(1, 4).Select(i => new EQBandVm(i)).BuildReadOnlyObservableCollection());
         // For the default SE rack NumBands is 6, so Range(1, 4) makes bands 1 to 4; for SSXT it
         // makes bands 1 to 8. These are separate instances from PagedBands, even where the
         // numbers match.
         AddChildren(Bands = Enumerable.Range(1, NumBands - 2).Select(i => new EQBandVm(i)).BuildReadOnlyObservableCollection());
      }

      #endregion

      #region Assigner

      /// <summary>
      /// Registers this control's children with the given scope; each nested view model gets its
      /// own extended scope.
      /// </summary>
      public void LoadInScope(AssignerScope assignerScope)
      {
         // The strings are the names the scope binds to, and several differ from the property
         // names (EqFreqLabel becomes "EQFreqLabel", HPF6dBs becomes "HP6db", Page1 becomes
         // "SelectPage1"). Editing a string changes the binding, while renaming a property does
         // not. FilterButtonMultiSwitch is not in this map; only its three switches are.
         assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
         {
            {EQInLed, "EQInLed"},
            {FilterInLed, "FilterInLed"},
            {EqFreqLabel, "EQFreqLabel"},
            {EqGainLabel, "EQGainLabel"},
            {EqQLabel, "EQQLabel"},
            {SelectFreq, "SelectFreq"},
            {SelectGain, "SelectGain"},
            {SelectQ, "SelectQ"},
            {FreqKnob, "FreqKnob"},
            {GainKnob, "GainKnob"},
            {QKnob, "QKnob"},
            {FilterButtonLabel, "FilterButtonLabel"},
            {FilterButtonSwitch1, "FilterButtonSwitch1"},
            {FilterButtonSwitch2, "FilterButtonSwitch2"},
            {FilterButtonSwitch3, "FilterButtonSwitch3"},
            {B1ThumbSelected, "B1ThumbSelected"},
            {B2ThumbSelected, "B2ThumbSelected"},
            {B3ThumbSelected, "B3ThumbSelected"},
            {B4ThumbSelected, "B4ThumbSelected"},
            {HPF6dBs, "HP6db"},
            {HPF12dBs, "HP12db"},
            {LPF6dBs, "LP6db"},
            {LPF12dBs, "LP12db"},
            {Page1, "SelectPage1"},
            {Page2, "SelectPage2"}
         });
         // Extend yields named sub-scopes, so the high-pass and low-pass bands load under "HPF"
         // and "LPF" rather than directly under this scope.
         assignerScope.Extend("HPF").Load(HighPass);
         assignerScope.Extend("LPF").Load(LowPass);
         // The two band collections load under different sub-scopes, "Paged" and "Band", even
         // though both contain bands numbered from 1.
         assignerScope.Extend("Paged").Load(PagedBands);
         assignerScope.Extend("Band").Load(Bands);
         assignerScope.Extend("Display").Load(TransferFunction);
         // The overlay receives the unextended scope and does its own registration.
         FftOverlayVm.LoadInScope(assignerScope);
      }

      #endregion Assigner
   }
}
