/*
 * Builds a fixed map of a flat slot space, giving each kind of processing block one start index,
 * and lets callers test whether a route index falls inside that space. The static constructor sets
 * every value once. It first marks every start slot as unassigned. Then, depending on which of two
 * DSP layout options is active, it overwrites a chosen subset with real start indices and records
 * the total slot count. The two layouts place different sets of blocks, in different orders and
 * with different sizes, so both a start slot's value and whether it is assigned depend on the
 * option read at type initialization. IsValidFixedRoute reads only that total, so its answer
 * follows the active layout.
 */
using Options;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Has only static members. Every public value is a static readonly int, so nothing can change
    /// it once the static constructor has finished.
    /// </summary>
    public class FixedRoutes
    {
        /// <summary>
        /// Marker for a block kind that the active layout does not place. 0xffffff is 16777215, far
        /// above either layout's total (17136 or 34016), so IsValidFixedRoute rejects any start
        /// slot still holding it. The constant is private, so outside code can spot an unplaced
        /// block only through that check.
        /// </summary>
        private const int UNASSIGNED_SLOT = 0xffffff;

        /// <summary>
        /// Zero in both layouts. In both, the first placed block starts at 16, so indices 0 to 15
        /// lie before any named block.
        /// </summary>
        public static readonly int SILENCE;
        /// <summary>
        /// Placed only by the live layout, at 16. The broadcast layout leaves it at the unassigned
        /// marker, while GENERATOR_PLUS just below is placed only by the broadcast layout.
        /// </summary>
        public static readonly int GENERATOR_START_SLOT;
        public static readonly int GENERATOR_PLUS_START_SLOT;
        /// <summary>
        /// Placed only by the live layout, at 112; under the broadcast layout it stays at the
        /// unassigned marker.
        /// </summary>
        public static readonly int SELF_TEST_START_SLOT;
        /// <summary>
        /// Both layouts place this block: 2304 slots from 128 under live DSP, and 4096 slots from
        /// 16 under broadcast DSP.
        /// </summary>
        public static readonly int IO_START_SLOT;
        public static readonly int BUS_INPUT_ARRANGER_START_SLOT;
        public static readonly int BUS_START_SLOT;
        public static readonly int EQ_START_SLOT;
        public static readonly int COMP_START_SLOT;
        /// <summary>
        /// COMP, COMP_KEY, GATE and GATE_KEY are placed only by the live layout. The broadcast
        /// layout leaves all four unassigned and instead places the DYNAMICS1 and DYNAMICS2 groups
        /// further down, each with its own comp-key and gate-key ranges.
        /// </summary>
        public static readonly int COMP_KEY_START_SLOT;
        public static readonly int GATE_START_SLOT;
        public static readonly int GATE_KEY_START_SLOT;
        public static readonly int FADER_START_SLOT;
        /// <summary>
        /// Placed by both layouts: 368 slots under live DSP and 400 under broadcast DSP.
        /// </summary>
        public static readonly int LONG_DELAY_START_SLOT;
        public static readonly int ADDER_START_SLOT;
        public static readonly int ALLPASS_START_SLOT;       
        public static readonly int GRAPHIC_EQ_START_SLOT;    
        public static readonly int REVERB_START_SLOT;        
        public static readonly int PARAMETRIC_EQ_10_START_SLOT;
        public static readonly int DEESSER_START_SLOT;           
        public static readonly int DEESSER_SC_START_SLOT;        
        public static readonly int BUS_COMP_START_SLOT;          
        public static readonly int BUS_COMP_SC_START_SLOT;       
        /// <summary>
        /// Placed only by the live layout, as are the 6-, 4- and 2-tap delays further down. The
        /// broadcast layout places SHORT_BASIC_DELAY and LONG_BASIC_DELAY instead.
        /// </summary>
        public static readonly int LONG_SIMPLE_DELAY_START_SLOT; 
        public static readonly int DYNAMIC_EQ_4_START_SLOT;      
        public static readonly int DYNAMIC_EQ_4_SC_START_SLOT;   
        public static readonly int CHORUS_VOCAL_START_SLOT;      
        public static readonly int CHORUS_GUITAR_START_SLOT;     
        public static readonly int CHORUS_STEREO_START_SLOT;     
        public static readonly int CHORUS_BANDSPLIT_START_SLOT;  
        public static readonly int DENOISER_START_SLOT;          
        public static readonly int PHASER_CLASSIC_START_SLOT;    
        public static readonly int FLANGER_CLASSIC_START_SLOT;   
        public static readonly int FLANGER_ENVELOPE_START_SLOT;  
        public static readonly int FLANGER_BANDSPLIT_START_SLOT; 
        public static readonly int FLANGER_PANNING_START_SLOT;   
        public static readonly int MULTI_6_TAP_DELAY_START_SLOT; 
        public static readonly int LISTEN_MIC_COMP_START_SLOT;   
        public static readonly int LISTEN_MIC_COMP_SC_START_SLOT;
        public static readonly int PITCH_SHIFTER_START_SLOT;     
        public static readonly int VHD_START_SLOT;               
        public static readonly int TRANSIENT_SHAPER_START_SLOT;
        public static readonly int TRANSIENT_SHAPER_SOLO_START_SLOT;
        public static readonly int ENHANCER_START_SLOT;      
        public static readonly int FFT_ANALYSER_START_SLOT;  
        public static readonly int REVERB_GATED_START_SLOT;  
        /// <summary>
        /// Placed only by the live layout, with 16 slots; the broadcast layout leaves it
        /// unassigned.
        /// </summary>
        public static readonly int REVERB_HALL_ORIGINAL_START_SLOT;
        public static readonly int REVERB_PLATE_START_SLOT;
        public static readonly int SPL_METER_START_SLOT;
        /// <summary>
        /// Placed only by the live layout, where at 1296 slots it is the largest range after IO and
        /// BUS_INPUT_ARRANGER.
        /// </summary>
        public static readonly int AUTO_GAIN_START_SLOT;
        public static readonly int DRAW_EQ_START_SLOT;  
        public static readonly int MULTI_BAND_COMP_START_SLOT; 
        public static readonly int MULTI_BAND_COMP_SC_START_SLOT; 
                               
        public static readonly int RACK_GATE_START_SLOT;      
        public static readonly int RACK_GATE_KEY_START_SLOT;  
        public static readonly int REVERB_DEGEN_START_SLOT;   
        public static readonly int LISSAJOUS_PHASE_SCOPE_START_SLOT;
        public static readonly int JELLYFISH_PHASE_SCOPE_START_SLOT;
        public static readonly int AMP_CAB_START_SLOT;        
        public static readonly int BASS_AMP_START_SLOT;       
        public static readonly int TAPE_ECHO_START_SLOT;      
        public static readonly int DYNAMIC_EQ_2_START_SLOT;   
        public static readonly int DYNAMIC_EQ_2_SC_START_SLOT;
                               
        public static readonly int DYNAMIC_EQ_1_START_SLOT;   
        public static readonly int DYNAMIC_EQ_1_SC_START_SLOT;
        public static readonly int MULTI_4_TAP_DELAY_START_SLOT;
        public static readonly int MULTI_2_TAP_DELAY_START_SLOT;
        public static readonly int SHORT_SIMPLE_DELAY_START_SLOT;
        public static readonly int REVERB_RECORDING_ROOM_START_SLOT;
        public static readonly int REVERB_STADIUM_START_SLOT;
        public static readonly int REVERB_CATHEDRAL_START_SLOT;
        public static readonly int REVERB_TIGHT_START_SLOT;
        public static readonly int REVERB_AMBIENT_START_SLOT;
        public static readonly int PARAMETRIC_EQ_6_START_SLOT;
                               
        public static readonly int M_EQ_8_START_SLOT;         
        public static readonly int M_EQ_16_START_SLOT;        
        public static readonly int M_EQ_24_START_SLOT;        
        public static readonly int PING_PONG_START_SLOT;      
        public static readonly int STEREO_MONITOR_START_SLOT; 
        public static readonly int MULTI_FORMAT_MONITOR_START_SLOT;
        public static readonly int AUTO_BPM_START_SLOT;
        public static readonly int AUTO_BPM_SOLO_START_SLOT;
        /// <summary>
        /// The six DYNAMICS fields are placed only by the broadcast layout, as contiguous 400-slot
        /// ranges from 15088 up to 17487.
        /// </summary>
        public static readonly int DYNAMICS1_START_SLOT;
        public static readonly int DYNAMICS1_COMP_KEY_START_SLOT;
        public static readonly int DYNAMICS1_GATE_KEY_START_SLOT;
        public static readonly int DYNAMICS2_START_SLOT;
        public static readonly int DYNAMICS2_COMP_KEY_START_SLOT;
        public static readonly int DYNAMICS2_GATE_KEY_START_SLOT;
        /// <summary>
        /// Placed only by the broadcast layout, with 1600 slots.
        /// </summary>
        public static readonly int AUTO_FADER_START_SLOT;
        /// <summary>
        /// MONITOR_SECTION and STUDIO_MONITOR are placed only by the broadcast layout.
        /// </summary>
        public static readonly int MONITOR_SECTION_START_SLOT;
        public static readonly int STUDIO_MONITOR_START_SLOT;  
        /// <summary>
        /// From BLITS_GENERATOR through TRUE_PEAK_METER, every field is placed only by the
        /// broadcast layout and stays at the unassigned marker under live DSP.
        /// </summary>
        public static readonly int BLITS_GENERATOR_START_SLOT; 
        public static readonly int STEREO_IDENT_GENERATOR_START_SLOT;
        public static readonly int UP_MIXER_START_SLOT;        
        public static readonly int DOWN_MIXER_START_SLOT;      
        public static readonly int SHORT_BASIC_DELAY_START_SLOT;
        public static readonly int LONG_BASIC_DELAY_START_SLOT; 
        public static readonly int LOUDNESS_METER_START_SLOT;   
        public static readonly int TRUE_PEAK_METER_START_SLOT;
        /// <summary>
        /// SUMMER and SUMMER_SOLO are placed only by the broadcast layout, with 96 slots each.
        /// </summary>
        public static readonly int SUMMER_START_SLOT; 
        public static readonly int SUMMER_SOLO_START_SLOT;
        /// <summary>
        /// Placed only by the live layout, with 80 slots.
        /// </summary>
        public static readonly int SUB_SYNTH_START_SLOT;  
        public static readonly int AMBISONICS_ENCODER_START_SLOT;
        public static readonly int AMBISONICS_DECODER_START_SLOT;
        public static readonly int AMBISONICS_DECODER_2_START_SLOT;
        /// <summary>
        /// AUTO_PAN and TF_ANALYSER are placed only by the live layout.
        /// </summary>
        public static readonly int AUTO_PAN_START_SLOT;
        public static readonly int TF_ANALYSER_START_SLOT;
        /// <summary>
        /// Placed only by the broadcast layout, with 576 slots.
        /// </summary>
        public static readonly int AMBISONICS_TRANSCODER_START_SLOT;
        public static readonly int BBC_PPM_START_SLOT;
        /// <summary>
        /// Placed by both layouts, with 16 slots each time.
        /// </summary>
        public static readonly int SIGNAL_DETECTOR_START_SLOT;
        /// <summary>
        /// Placed only by the broadcast layout, where its 1088 slots run from 31200 to 32287.
        /// </summary>
        public static readonly int BINAURAL_RENDERER_START_SLOT;
        public static readonly int MATRIX_MIXER_START_SLOT;
        /// <summary>
        /// BLITZER and the three PSE fields are placed only by the live layout, with 48 slots each.
        /// </summary>
        public static readonly int BLITZER_START_SLOT; 
        public static readonly int PSE_START_SLOT; 
        public static readonly int PSE_XPDR_SC_START_SLOT;
        public static readonly int PSE_DUCK_SC_START_SLOT;
        /// <summary>
        /// Both LT_RT fields are placed only by the broadcast layout, with 576 slots each, and they
        /// are the last two ranges in it.
        /// </summary>
        public static readonly int LT_RT_DOWNMIXER_START_SLOT;
        public static readonly int LT_RT_DECODER_START_SLOT;

        /// <summary>
        /// Exclusive upper bound of the slot space for the active layout. Only the two layout
        /// branches assign it, so if neither option is set it keeps its default of 0 and no route
        /// counts as valid. Being private, it reaches outside code only through IsValidFixedRoute.
        /// </summary>
        private static readonly int TOTAL_SLOTS;

      /// <summary>
      /// Runs once, before the first use of any static member of the class. The layout options are
      /// read at that moment, and later changes to them do not alter these values. C# lets a static
      /// readonly field be assigned more than once inside the static constructor, which allows the
      /// default pass below to be overwritten by a branch.
      /// </summary>
      static FixedRoutes()
        {
            // Every field gets the unassigned marker first. A block kind the chosen layout does
            // not place therefore ends with a value that fails IsValidFixedRoute, instead of the
            // default 0, which would equal SILENCE and pass the check.
            SILENCE = UNASSIGNED_SLOT;
            GENERATOR_START_SLOT = UNASSIGNED_SLOT;                 
            GENERATOR_PLUS_START_SLOT = UNASSIGNED_SLOT;            
            SELF_TEST_START_SLOT = UNASSIGNED_SLOT;                 
            IO_START_SLOT = UNASSIGNED_SLOT;                        
            BUS_INPUT_ARRANGER_START_SLOT = UNASSIGNED_SLOT;        
            BUS_START_SLOT = UNASSIGNED_SLOT;                       
            EQ_START_SLOT = UNASSIGNED_SLOT;                        
            COMP_START_SLOT = UNASSIGNED_SLOT;                      
            COMP_KEY_START_SLOT = UNASSIGNED_SLOT;                  
            GATE_START_SLOT = UNASSIGNED_SLOT;                      
            GATE_KEY_START_SLOT = UNASSIGNED_SLOT;                  
            FADER_START_SLOT = UNASSIGNED_SLOT;                     
            LONG_DELAY_START_SLOT = UNASSIGNED_SLOT;                
            ADDER_START_SLOT = UNASSIGNED_SLOT;                     
            ALLPASS_START_SLOT = UNASSIGNED_SLOT;                   
            GRAPHIC_EQ_START_SLOT = UNASSIGNED_SLOT;                
            REVERB_START_SLOT = UNASSIGNED_SLOT;                    
            PARAMETRIC_EQ_10_START_SLOT = UNASSIGNED_SLOT;          
            DEESSER_START_SLOT = UNASSIGNED_SLOT;                   
            DEESSER_SC_START_SLOT = UNASSIGNED_SLOT;                
            BUS_COMP_START_SLOT = UNASSIGNED_SLOT;                  
            BUS_COMP_SC_START_SLOT = UNASSIGNED_SLOT;               
            LONG_SIMPLE_DELAY_START_SLOT = UNASSIGNED_SLOT;         
            DYNAMIC_EQ_4_START_SLOT = UNASSIGNED_SLOT;              
            DYNAMIC_EQ_4_SC_START_SLOT = UNASSIGNED_SLOT;           
            CHORUS_VOCAL_START_SLOT = UNASSIGNED_SLOT;              
            CHORUS_GUITAR_START_SLOT = UNASSIGNED_SLOT;             
            CHORUS_STEREO_START_SLOT = UNASSIGNED_SLOT;             
            CHORUS_BANDSPLIT_START_SLOT = UNASSIGNED_SLOT;          
            DENOISER_START_SLOT = UNASSIGNED_SLOT;                  
            PHASER_CLASSIC_START_SLOT = UNASSIGNED_SLOT;            
            FLANGER_CLASSIC_START_SLOT = UNASSIGNED_SLOT;           
            FLANGER_ENVELOPE_START_SLOT = UNASSIGNED_SLOT;          
            FLANGER_BANDSPLIT_START_SLOT = UNASSIGNED_SLOT;         
            FLANGER_PANNING_START_SLOT = UNASSIGNED_SLOT;           
            MULTI_6_TAP_DELAY_START_SLOT = UNASSIGNED_SLOT;         
            LISTEN_MIC_COMP_START_SLOT = UNASSIGNED_SLOT;           
            LISTEN_MIC_COMP_SC_START_SLOT = UNASSIGNED_SLOT;        
            PITCH_SHIFTER_START_SLOT = UNASSIGNED_SLOT;             
            VHD_START_SLOT = UNASSIGNED_SLOT;                       
            TRANSIENT_SHAPER_START_SLOT = UNASSIGNED_SLOT;        
            TRANSIENT_SHAPER_SOLO_START_SLOT = UNASSIGNED_SLOT;   
            ENHANCER_START_SLOT = UNASSIGNED_SLOT;                  
            FFT_ANALYSER_START_SLOT = UNASSIGNED_SLOT;              
            REVERB_GATED_START_SLOT = UNASSIGNED_SLOT;              
            REVERB_HALL_ORIGINAL_START_SLOT = UNASSIGNED_SLOT;
            REVERB_PLATE_START_SLOT = UNASSIGNED_SLOT;
            SPL_METER_START_SLOT = UNASSIGNED_SLOT;
            AUTO_GAIN_START_SLOT = UNASSIGNED_SLOT;
            DRAW_EQ_START_SLOT = UNASSIGNED_SLOT;                   
            MULTI_BAND_COMP_START_SLOT = UNASSIGNED_SLOT;           
            MULTI_BAND_COMP_SC_START_SLOT = UNASSIGNED_SLOT;        
            RACK_GATE_START_SLOT = UNASSIGNED_SLOT;                 
            RACK_GATE_KEY_START_SLOT = UNASSIGNED_SLOT;             
            REVERB_DEGEN_START_SLOT = UNASSIGNED_SLOT;              
            LISSAJOUS_PHASE_SCOPE_START_SLOT = UNASSIGNED_SLOT;     
            JELLYFISH_PHASE_SCOPE_START_SLOT = UNASSIGNED_SLOT;     
            AMP_CAB_START_SLOT = UNASSIGNED_SLOT;                   
            BASS_AMP_START_SLOT = UNASSIGNED_SLOT;                  
            TAPE_ECHO_START_SLOT = UNASSIGNED_SLOT;                 
            DYNAMIC_EQ_2_START_SLOT = UNASSIGNED_SLOT;              
            DYNAMIC_EQ_2_SC_START_SLOT = UNASSIGNED_SLOT;           
            DYNAMIC_EQ_1_START_SLOT = UNASSIGNED_SLOT;              
            DYNAMIC_EQ_1_SC_START_SLOT = UNASSIGNED_SLOT;           
            MULTI_4_TAP_DELAY_START_SLOT = UNASSIGNED_SLOT;         
            MULTI_2_TAP_DELAY_START_SLOT = UNASSIGNED_SLOT;         
            SHORT_SIMPLE_DELAY_START_SLOT = UNASSIGNED_SLOT;        
            REVERB_RECORDING_ROOM_START_SLOT = UNASSIGNED_SLOT;     
            REVERB_STADIUM_START_SLOT = UNASSIGNED_SLOT;            
            REVERB_CATHEDRAL_START_SLOT = UNASSIGNED_SLOT;          
            REVERB_TIGHT_START_SLOT = UNASSIGNED_SLOT;              
            REVERB_AMBIENT_START_SLOT = UNASSIGNED_SLOT;            
            PARAMETRIC_EQ_6_START_SLOT = UNASSIGNED_SLOT;           
            M_EQ_8_START_SLOT = UNASSIGNED_SLOT;                    
            M_EQ_16_START_SLOT = UNASSIGNED_SLOT;                   
            M_EQ_24_START_SLOT = UNASSIGNED_SLOT;                   
            PING_PONG_START_SLOT = UNASSIGNED_SLOT;                 
            STEREO_MONITOR_START_SLOT = UNASSIGNED_SLOT;            
            MULTI_FORMAT_MONITOR_START_SLOT = UNASSIGNED_SLOT;      
            AUTO_BPM_START_SLOT = UNASSIGNED_SLOT;                
            AUTO_BPM_SOLO_START_SLOT = UNASSIGNED_SLOT;           
            DYNAMICS1_START_SLOT = UNASSIGNED_SLOT;                 
            DYNAMICS1_COMP_KEY_START_SLOT = UNASSIGNED_SLOT;        
            DYNAMICS1_GATE_KEY_START_SLOT = UNASSIGNED_SLOT;        
            DYNAMICS2_START_SLOT = UNASSIGNED_SLOT;                 
            DYNAMICS2_COMP_KEY_START_SLOT = UNASSIGNED_SLOT;        
            DYNAMICS2_GATE_KEY_START_SLOT = UNASSIGNED_SLOT;        
            AUTO_FADER_START_SLOT = UNASSIGNED_SLOT;                
            MONITOR_SECTION_START_SLOT = UNASSIGNED_SLOT;           
            STUDIO_MONITOR_START_SLOT = UNASSIGNED_SLOT;            
            BLITS_GENERATOR_START_SLOT = UNASSIGNED_SLOT;           
            STEREO_IDENT_GENERATOR_START_SLOT = UNASSIGNED_SLOT;    
            UP_MIXER_START_SLOT = UNASSIGNED_SLOT;                  
            DOWN_MIXER_START_SLOT = UNASSIGNED_SLOT;                
            SHORT_BASIC_DELAY_START_SLOT = UNASSIGNED_SLOT;         
            LONG_BASIC_DELAY_START_SLOT = UNASSIGNED_SLOT;          
            LOUDNESS_METER_START_SLOT = UNASSIGNED_SLOT;            
            TRUE_PEAK_METER_START_SLOT = UNASSIGNED_SLOT;
            SUMMER_START_SLOT = UNASSIGNED_SLOT;
            SUMMER_SOLO_START_SLOT = UNASSIGNED_SLOT;
            SUB_SYNTH_START_SLOT = UNASSIGNED_SLOT;                 
            AMBISONICS_ENCODER_START_SLOT = UNASSIGNED_SLOT;        
            AMBISONICS_DECODER_START_SLOT = UNASSIGNED_SLOT;        
            AMBISONICS_DECODER_2_START_SLOT = UNASSIGNED_SLOT;      
            AUTO_PAN_START_SLOT = UNASSIGNED_SLOT;                  
            TF_ANALYSER_START_SLOT = UNASSIGNED_SLOT;               
            AMBISONICS_TRANSCODER_START_SLOT = UNASSIGNED_SLOT;     
            BBC_PPM_START_SLOT = UNASSIGNED_SLOT;                   
            SIGNAL_DETECTOR_START_SLOT = UNASSIGNED_SLOT;           
            BINAURAL_RENDERER_START_SLOT = UNASSIGNED_SLOT;         
            MATRIX_MIXER_START_SLOT = UNASSIGNED_SLOT;              
            BLITZER_START_SLOT = UNASSIGNED_SLOT;                   
            PSE_START_SLOT = UNASSIGNED_SLOT;                       
            PSE_XPDR_SC_START_SLOT = UNASSIGNED_SLOT;               
            PSE_DUCK_SC_START_SLOT = UNASSIGNED_SLOT;               
            LT_RT_DOWNMIXER_START_SLOT = UNASSIGNED_SLOT;           
            LT_RT_DECODER_START_SLOT = UNASSIGNED_SLOT;

            // The live branch is tested first, so if both options report true only the live layout
            // is applied. If neither does, every start slot keeps the marker and TOTAL_SLOTS stays
            // 0.
            if (Options.Options.UsesLiveDsp)
            {
                SILENCE = 0;
                // The trailing number on each line is that block's size in slots, so a block
                // covers start through start plus size minus one.
                GENERATOR_START_SLOT = 16;                   // 16
                SELF_TEST_START_SLOT = 112;
                // Worked example: IO starts at 128 with 2304 slots and so ends at 2431.
                // BUS_INPUT_ARRANGER then begins at 2432, and 2432 + 2208 gives 4640 for BUS.
                IO_START_SLOT = 128;                         // 2304 
                BUS_INPUT_ARRANGER_START_SLOT = 2432;        // 2208
                BUS_START_SLOT = 4640;                       // 368
                EQ_START_SLOT = 5008;                        // 720
                // COMP, COMP_KEY, GATE and GATE_KEY each span 336 slots back to back: 5728, 6064,
                // 6400 and 6736. Adding 336 once more gives 7072, where FADER begins.
                COMP_START_SLOT = 5728;                      // 336
                COMP_KEY_START_SLOT = 6064;                  // 336
                GATE_START_SLOT = 6400;                      // 336
                GATE_KEY_START_SLOT = 6736;                  // 336
                FADER_START_SLOT = 7072;                     // 368
                LONG_DELAY_START_SLOT = 7440;                // 368
                ADDER_START_SLOT = 7808;                     // 368
                ALLPASS_START_SLOT = 8176;                   // 368
                GRAPHIC_EQ_START_SLOT = 8544;                // 208
                REVERB_START_SLOT = 8752;                    // 64
                PARAMETRIC_EQ_10_START_SLOT = 8816;          // 464
                DEESSER_START_SLOT = 9280;                   // 64
                DEESSER_SC_START_SLOT = 9344;                // 64
                // In this layout the side-chain range sits directly after its main range: 9408 +
                // 128 = 9536. The broadcast layout has the opposite order for this pair.
                BUS_COMP_START_SLOT = 9408;                  // 128
                BUS_COMP_SC_START_SLOT = 9536;               // 128
                LONG_SIMPLE_DELAY_START_SLOT = 9664;         // 32
                DYNAMIC_EQ_4_START_SLOT = 9696;              // 48
                DYNAMIC_EQ_4_SC_START_SLOT = 9744;           // 48
                CHORUS_VOCAL_START_SLOT = 9792;              // 64
                CHORUS_GUITAR_START_SLOT = 9856;             // 80
                CHORUS_STEREO_START_SLOT = 9936;             // 80
                CHORUS_BANDSPLIT_START_SLOT = 10016;         // 96
                DENOISER_START_SLOT = 10112;                 // 32
                PHASER_CLASSIC_START_SLOT = 10144;           // 64
                FLANGER_CLASSIC_START_SLOT = 10208;          // 128
                FLANGER_ENVELOPE_START_SLOT = 10336;         // 96
                FLANGER_BANDSPLIT_START_SLOT = 10432;        // 32
                FLANGER_PANNING_START_SLOT = 10464;          // 128
                MULTI_6_TAP_DELAY_START_SLOT = 10592;        // 16
                LISTEN_MIC_COMP_START_SLOT = 10608;          // 80
                LISTEN_MIC_COMP_SC_START_SLOT = 10688;       // 80
                PITCH_SHIFTER_START_SLOT = 10768;            // 64
                VHD_START_SLOT = 10832;                      // 112
                TRANSIENT_SHAPER_START_SLOT = 10944;         // 96
                TRANSIENT_SHAPER_SOLO_START_SLOT = 11040;    // 96
                ENHANCER_START_SLOT = 11136;                 // 96
                FFT_ANALYSER_START_SLOT = 11232;             // 16
                REVERB_GATED_START_SLOT = 11248;             // 32
                REVERB_HALL_ORIGINAL_START_SLOT = 11280;     // 16
                REVERB_PLATE_START_SLOT = 11296;             // 64
                SPL_METER_START_SLOT = 11360;                // 96
                // 11456 + 1296 = 12752, which is where DRAW_EQ starts.
                AUTO_GAIN_START_SLOT = 11456;                // 1296
                DRAW_EQ_START_SLOT = 12752;                  // 352
                MULTI_BAND_COMP_START_SLOT = 13104;          // 64
                MULTI_BAND_COMP_SC_START_SLOT = 13168;       // 64
                RACK_GATE_START_SLOT = 13232;                // 80
                RACK_GATE_KEY_START_SLOT = 13312;            // 80
                REVERB_DEGEN_START_SLOT = 13392;             // 48
                LISSAJOUS_PHASE_SCOPE_START_SLOT = 13440;    // 32
                JELLYFISH_PHASE_SCOPE_START_SLOT = 13472;    // 112
                AMP_CAB_START_SLOT = 13584;                  // 32
                BASS_AMP_START_SLOT = 13616;                 // 32
                TAPE_ECHO_START_SLOT = 13648;                // 16
                DYNAMIC_EQ_2_START_SLOT = 13664;             // 48
                DYNAMIC_EQ_2_SC_START_SLOT = 13712;          // 48
                DYNAMIC_EQ_1_START_SLOT = 13760;             // 64
                DYNAMIC_EQ_1_SC_START_SLOT = 13824;          // 64
                MULTI_4_TAP_DELAY_START_SLOT = 13888;        // 16
                MULTI_2_TAP_DELAY_START_SLOT = 13904;        // 16
                SHORT_SIMPLE_DELAY_START_SLOT = 13920;       // 16
                REVERB_RECORDING_ROOM_START_SLOT = 14000;    // 48
                REVERB_STADIUM_START_SLOT = 14048;           // 32
                REVERB_CATHEDRAL_START_SLOT = 14080;         // 32
                REVERB_TIGHT_START_SLOT = 14112;             // 48
                REVERB_AMBIENT_START_SLOT = 14160;           // 48
                PARAMETRIC_EQ_6_START_SLOT = 14208;         // 480
                M_EQ_8_START_SLOT = 14720;                  // 448
                M_EQ_16_START_SLOT = 15200;                 // 320
                M_EQ_24_START_SLOT = 15552;                 // 272
                PING_PONG_START_SLOT = 15824;               // 48
                STEREO_MONITOR_START_SLOT = 15872;          // 384
                MULTI_FORMAT_MONITOR_START_SLOT = 16272;    // 288
                AUTO_BPM_START_SLOT = 16608;                // 16
                AUTO_BPM_SOLO_START_SLOT = 16624;           // 16
                SUB_SYNTH_START_SLOT = 16640;               // 80
                AUTO_PAN_START_SLOT = 16720;                // 80
                TF_ANALYSER_START_SLOT = 16912;             // 16
                SIGNAL_DETECTOR_START_SLOT = 16928;         // 16
                BLITZER_START_SLOT = 16944;                 // 48
                // PSE and its two side-chain ranges follow one another in 48-slot steps, at 16992,
                // 17040 and 17088.
                PSE_START_SLOT = 16992;                     // 48
                PSE_XPDR_SC_START_SLOT = 17040;             // 48
                PSE_DUCK_SC_START_SLOT = 17088;             // 48
                // Equals PSE_DUCK_SC's start 17088 plus its 48 slots, so the highest valid route
                // under live DSP is 17135.
                TOTAL_SLOTS = 17136;                        // total
            }
            else if (Options.Options.UsesBroadcastDsp)
            {
                // silence slot
                SILENCE = 0;

                // No generator block is placed here, so IO takes the first index after the silence
                // range. 16 + 4096 = 4112 gives BUS_INPUT_ARRANGER's start.
                IO_START_SLOT = 16;                         // 4096 
                // 4112 + 4736 = 8848 gives BUS's start, and 8848 + 224 = 9072 gives ADDER's start.
                BUS_INPUT_ARRANGER_START_SLOT = 4112;       // 4736 
                BUS_START_SLOT = 8848;                      // 224  
                ADDER_START_SLOT = 9072;                    // 1568 
                AUTO_FADER_START_SLOT = 10688;              // 1600 
                FADER_START_SLOT = 12288;                   // 800
                // EQ's 1600 slots from 13088 end at 14687, and LONG_DELAY's 400 slots then take it
                // to 15087.
                EQ_START_SLOT = 13088;                      // 1600
                LONG_DELAY_START_SLOT = 14688;              // 400 
                // DYNAMICS1, its two key ranges, DYNAMICS2 and its two key ranges step by 400 from
                // 15088. The sixth range starts at 17088 and ends at 17487, just before
                // MONITOR_SECTION.
                DYNAMICS1_START_SLOT = 15088;               // 400 
                DYNAMICS1_COMP_KEY_START_SLOT = 15488;      // 400 
                DYNAMICS1_GATE_KEY_START_SLOT = 15888;      // 400 
                DYNAMICS2_START_SLOT = 16288;               // 400 
                DYNAMICS2_COMP_KEY_START_SLOT = 16688;      // 400 
                DYNAMICS2_GATE_KEY_START_SLOT = 17088;      // 400 
                MONITOR_SECTION_START_SLOT = 17488;         // 80 
                STUDIO_MONITOR_START_SLOT = 17568;          // 32 
                AMBISONICS_TRANSCODER_START_SLOT = 17600;   // 576 
                // From here on, the entries largely follow alphabetical order of the field names
                // rather than the live layout's order. No start index can therefore be derived
                // from another field across layouts.
                ALLPASS_START_SLOT = 18176;                 // 576 
                AMP_CAB_START_SLOT = 18752;                 // 64
                AUTO_BPM_START_SLOT = 18816;                // 16
                AUTO_BPM_SOLO_START_SLOT = 18832;           // 16
                BASS_AMP_START_SLOT = 18848;                // 64
                BLITS_GENERATOR_START_SLOT = 18912;         // 96
                // Here the side chain comes first: BUS_COMP_SC at 19008 plus 176 gives BUS_COMP's
                // start, 19184. This is the reverse of the live layout.
                BUS_COMP_SC_START_SLOT = 19008;             // 176
                BUS_COMP_START_SLOT = 19184;                // 176
                CHORUS_BANDSPLIT_START_SLOT = 19360;        // 128
                CHORUS_GUITAR_START_SLOT = 19488;           // 128
                CHORUS_STEREO_START_SLOT = 19616;           // 128
                CHORUS_VOCAL_START_SLOT = 19744;            // 96
                DEESSER_START_SLOT = 19840;                 // 128
                DEESSER_SC_START_SLOT = 19968;              // 128
                DENOISER_START_SLOT = 20096;                // 48
                // At 768 slots, this is one of the larger ranges in this layout. 20144 + 768 =
                // 20912 gives DRAW_EQ's start.
                DOWN_MIXER_START_SLOT = 20144;              // 768
                DRAW_EQ_START_SLOT = 20912;                 // 576
                DYNAMIC_EQ_1_START_SLOT = 21488;            // 96
                DYNAMIC_EQ_1_SC_START_SLOT = 21584;         // 96
                DYNAMIC_EQ_2_START_SLOT = 21680;            // 80
                DYNAMIC_EQ_2_SC_START_SLOT = 21760;         // 80
                DYNAMIC_EQ_4_START_SLOT = 21840;            // 64
                DYNAMIC_EQ_4_SC_START_SLOT = 21904;         // 64
                ENHANCER_START_SLOT = 21968;                // 224
                FFT_ANALYSER_START_SLOT = 22192;            // 32
                FLANGER_BANDSPLIT_START_SLOT = 22224;       // 48
                FLANGER_CLASSIC_START_SLOT = 22272;         // 160
                FLANGER_ENVELOPE_START_SLOT = 22432;        // 160
                FLANGER_PANNING_START_SLOT = 22592;         // 160
                GENERATOR_PLUS_START_SLOT = 22752;          // 96
                GRAPHIC_EQ_START_SLOT = 22848;              // 400
                JELLYFISH_PHASE_SCOPE_START_SLOT = 23248;   // 240
                LISSAJOUS_PHASE_SCOPE_START_SLOT = 23488;   // 32
                LISTEN_MIC_COMP_START_SLOT = 23520;         // 160
                LISTEN_MIC_COMP_SC_START_SLOT = 23680;      // 160
                LONG_BASIC_DELAY_START_SLOT = 23840;        // 32
                LOUDNESS_METER_START_SLOT = 23872;          // 320
                M_EQ_8_START_SLOT = 24192;                  // 576
                M_EQ_16_START_SLOT = 24768;                 // 576
                M_EQ_24_START_SLOT = 25344;                 // 480
                MULTI_BAND_COMP_START_SLOT = 25824;         // 112
                MULTI_BAND_COMP_SC_START_SLOT = 25936;      // 112
                MULTI_FORMAT_MONITOR_START_SLOT = 26048;    // 576
                PARAMETRIC_EQ_10_START_SLOT = 26624;        // 576
                PARAMETRIC_EQ_6_START_SLOT = 27200;         // 576
                PHASER_CLASSIC_START_SLOT = 27776;          // 112
                PING_PONG_START_SLOT = 27888;               // 48
                PITCH_SHIFTER_START_SLOT = 27936;           // 64
                RACK_GATE_START_SLOT = 28000;               // 160
                RACK_GATE_KEY_START_SLOT = 28160;           // 160
                REVERB_AMBIENT_START_SLOT = 28320;          // 32
                REVERB_CATHEDRAL_START_SLOT = 28352;        // 32
                REVERB_DEGEN_START_SLOT = 28384;            // 48
                REVERB_GATED_START_SLOT = 28432;            // 32
                REVERB_PLATE_START_SLOT = 28464;            // 48
                REVERB_RECORDING_ROOM_START_SLOT = 28512;   // 32
                REVERB_STADIUM_START_SLOT = 28544;          // 32
                REVERB_START_SLOT = 28576;                  // 64
                REVERB_TIGHT_START_SLOT = 28640;            // 32
                SHORT_BASIC_DELAY_START_SLOT = 28672;       // 48
                SHORT_SIMPLE_DELAY_START_SLOT = 28720;      // 16
                SPL_METER_START_SLOT = 28736;               // 96
                STEREO_IDENT_GENERATOR_START_SLOT = 28832;  // 192
                STEREO_MONITOR_START_SLOT = 29024;          // 192
                SUMMER_START_SLOT = 29216;                  // 96
                SUMMER_SOLO_START_SLOT = 29312;             // 96
                TAPE_ECHO_START_SLOT = 29408;               // 16
                TRANSIENT_SHAPER_START_SLOT = 29424;        // 224
                TRANSIENT_SHAPER_SOLO_START_SLOT = 29648;   // 224
                TRUE_PEAK_METER_START_SLOT = 29872;         // 576
                UP_MIXER_START_SLOT = 30448;                // 576
                VHD_START_SLOT = 31024;                     // 128
                BBC_PPM_START_SLOT = 31152;                 // 32
                SIGNAL_DETECTOR_START_SLOT = 31184;         // 16
                // 31200 + 1088 = 32288 gives MATRIX_MIXER's start.
                BINAURAL_RENDERER_START_SLOT = 31200;       // 1088
                MATRIX_MIXER_START_SLOT = 32288;            // 576
                LT_RT_DOWNMIXER_START_SLOT = 32864;         // 576
                LT_RT_DECODER_START_SLOT = 33440;           // 576
                // Equals LT_RT_DECODER's start 33440 plus its 576 slots, so the highest valid
                // route under broadcast DSP is 34015.
                TOTAL_SLOTS = 34016;                        // total
            }
        }

        /// <summary>
        /// Tests only that route lies in the half-open range from 0 to TOTAL_SLOTS. It does not
        /// look up which block, if any, the index belongs to, and it reads no start slot field.
        /// </summary>
        public static bool IsValidFixedRoute(int route)
        {
            // Under live DSP, 17135 returns true while 17136, -1 and the unassigned marker return
            // false. Under broadcast DSP the cut-off moves to 34016. With neither option set, even
            // 0 returns false.
            return route >= 0 && route < TOTAL_SLOTS;
        }
    }
}
