/*
 * Gathers the controls for one channel strip into a single view model: signal meters, auto-mix,
 * both dynamics sections, fader, path state and offline I/O indication. The constructor creates
 * each child once and registers it. LoadInScope then binds them in three ways. The gate meters go
 * through extended scopes, most others through one name dictionary, and the offline indication
 * loads itself. Every property is set only in the constructor, so LoadInScope needs a constructed
 * instance.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.Meters
{
    public class StripMeterViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
    {
        //------------------------------------------------------------
        //	Construction/Destruction

        public StripMeterViewModel()
        {
            // The signal meter starts hidden and is capped at 8 primary and 8 secondary bars. All
            // other children use their defaults.
            AddChildren(
                SignalMeters = new MeterViewModel
                {
                    IsVisible					= System.Windows.Visibility.Hidden,
                    MaxDisplayBars				= 8,
                    MaxSecondaryDisplayBars		= 8
                },
                AutoMixIn = new LedSwitchAssignerControlViewModel(),
                AutoMixAutoGainMeter	= new MeterViewModel(),
                AutoMixGateGainMeter	= new MeterViewModel(),
                Dynamics1CompressorMeter	= new MeterViewModel(),
                Dynamics2CompressorMeter	= new MeterViewModel(),
                Dynamics1GateMeter			= new GateViewModel(),
                Dynamics2GateMeter			= new GateViewModel(),
                Dynamics1DeEsserMode		= new LedAssignerControlViewModel(),
                Dynamics2DeEsserMode		= new LedAssignerControlViewModel(),

                FaderGain					= new EffectiveRealAssignerControlViewModel(),
                FaderMute					= new LedAssignerControlViewModel(),
                OfflineIoIndication			= new OfflineIoIndicationViewModel(),

                PathSelected			= new LedSwitchAssignerControlViewModel(),
                PathIsLive				= new LedAssignerControlViewModel(),
                PathIsPathLiveSource	= new LedAssignerControlViewModel()
            );
        }


        //------------------------------------------------------------
        //	Properties

        public MeterViewModel SignalMeters {
            get;
            private set;
        }


        public LedSwitchAssignerControlViewModel AutoMixIn {
            get;
            private set;
        }


        public MeterViewModel AutoMixAutoGainMeter {
            get;
            private set;
        }


        public MeterViewModel AutoMixGateGainMeter {
            get;
            private set;
        }


        public MeterViewModel Dynamics1CompressorMeter {
            get;
            private set;
        }


        public MeterViewModel Dynamics2CompressorMeter {
            get;
            private set;
        }


        /// <summary>
        /// Gate meters are separate GateViewModel instances, not plain meters, because each binds a
        /// meter and an enable switch under its own prefix.
        /// </summary>
        public GateViewModel Dynamics1GateMeter {
            get;
            private set;
        }


        public GateViewModel Dynamics2GateMeter {
            get;
            private set;
        }


        public LedAssignerControlViewModel Dynamics1DeEsserMode {
            get;
            private set;
        }


        public LedAssignerControlViewModel Dynamics2DeEsserMode {
            get;
            private set;
        }


        public EffectiveRealAssignerControlViewModel FaderGain {
            get;
            private set;
        }


        public LedAssignerControlViewModel FaderMute {
            get;
            private set;
        }


        public LedSwitchAssignerControlViewModel PathSelected {
            get;
            private set;
        }


        public LedAssignerControlViewModel PathIsLive {
            get;
            private set;
        }


        public LedAssignerControlViewModel PathIsPathLiveSource {
            get;
            private set;
        }


        /// <summary>
        /// Registered as a child in the constructor but left out of the dictionary in LoadInScope;
        /// it binds its own controls there.
        /// </summary>
        public OfflineIoIndicationViewModel OfflineIoIndication {
            get;
            private set;
        }


        //------------------------------------------------------------
        //	ILoadsInAssignerScope

        public void LoadInScope( AssignerScope assignerScope )
        {
            // Both GateViewModel instances use the same inner names, so the distinct "Dynamics1."
            // and "Dynamics2." extensions are what keep their bindings apart.
            assignerScope.Extend("Dynamics1.").Load(Dynamics1GateMeter);
            assignerScope.Extend("Dynamics2.").Load(Dynamics2GateMeter);
            
            // The other dynamics controls carry the section prefix in the name string itself
            // ("Dynamics1.CompressorMeter") instead of using Extend. SignalMeters binds as
            // "SignalMeter", singular. Keys are the child instances, and every one is distinct.
            // Adding the same instance twice would make the Dictionary initializer throw
            // ArgumentException.
            assignerScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        { SignalMeters,			"SignalMeter" },
                        { AutoMixIn,				"AutoMixIn" },
                        { AutoMixAutoGainMeter,	"AutoMixAutoGainMeter" },
                        { AutoMixGateGainMeter,	"AutoMixGateGainMeter" },
                        { Dynamics1CompressorMeter,	"Dynamics1.CompressorMeter" },
                        { Dynamics2CompressorMeter,	"Dynamics2.CompressorMeter" },
                        { Dynamics1DeEsserMode,		"Dynamics1.DeEsserMode" },
                        { Dynamics2DeEsserMode,		"Dynamics2.DeEsserMode" },

                        { FaderGain,				"FaderGain" },
                        { FaderMute,				"FaderMute" },
                        { PathSelected,			"PathSelected" },
                        { PathIsLive,			"PathIsLive" },
                        { PathIsPathLiveSource,	"PathIsPathLiveSource" }
                    }
                );

            // Gets the unextended scope, so any names it binds sit at the same level as FaderGain
            // or PathSelected.
            OfflineIoIndication.LoadInScope(assignerScope);
        }
    }
}
