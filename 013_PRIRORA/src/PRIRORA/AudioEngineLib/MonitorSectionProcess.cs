/*
 * Holds the engine-side state of one monitor section. It has twelve main legs with two insert
 * return points, a stereo folddown, AFL and PFL inputs, and a pair of alternate outputs. Each
 * setter updates a cached field or array entry under m_lock and sends one parameter message.
 * ResendMessages packs everything into one message, and Check reads each value back under an ID
 * one above its setter's ID. The Get…Slot methods map a leg number to its output slot inside a
 * 40-slot block that each section owns, counted from MONITOR_SECTION_START_SLOT.
 */
using System;
using System.Linq;

namespace PRIRORA.AudioEngineLib
{
    public class MonitorSectionProcess : ProcessBlock
    {
        /// <summary>
        /// Selections are sent as ints from 0 to 3, and Init picks NoIp (3). IpCount equals 4, the
        /// number of members before it.
        /// </summary>
        public enum InputSelect { MonIp, AflIp, PflIp, NoIp, IpCount };
        /// <summary>
        /// L is 0, R is 1 and LR is 2. Init sets both the mono source and the mono destination to
        /// LR.
        /// </summary>
        public enum StereoLegChoice { L, R, LR, StereoLegChoiceCount };

        public MonitorSectionProcess(ISendsToConnections connections, int sectionNum) : base(connections, sectionNum) { Init(); }

        /// <summary>
        /// These element counts size every per-element array below. They also set the leg bounds
        /// that the slot getters enforce and the lengths of the arrays written by ResendMessages.
        /// </summary>
        public const int NumMainElements = 12;
        public const int NumCalibrateElements = 1;
        public const int NumAFLElements = 12;
        public const int NumPFLElements = 2;
        public const int NumAltElements = 2;
        public const int MaxOutputDelaySamples = 960; //20mS @ 48kHz is max delay alloweds

        private const int MSG_ID_BASE = 7600;
        /// <summary>
        /// This fixed value is what NumInputs reports. It is not derived from the element counts
        /// above.
        /// </summary>
        private const int NUM_INPUT_SLOTS = 70;

        /******************************************************************************************************/
        /*                  ProcessBlock Methods Method                                                       */
        /******************************************************************************************************/
        public sealed override void Init()
        {
            initMain();
            initStereoFolddown();
            initAFL();
            initPFLAndAlt();
            initOutput();
        }

        /// <summary>
        /// Clears all twelve main legs: routes go to SILENCE, trims and output delays to zero, and
        /// both tone flags off. Afterwards both inserts and the stereo and alt feeds into main are
        /// switched off, and no input is selected.
        /// </summary>
        private void initMain()
        {
            m_mainNumInputLegs = 0;
            for (int i = 0; i < NumMainElements; ++i)
            {
                m_mainInputRoutes[i] = FixedRoutes.SILENCE;
                m_mainInputTrims[i] = 0f;
                m_insertAReturnRoutes[i] = FixedRoutes.SILENCE;
                m_switchToneToMain[i] = false;
                m_toneToMainEnable[i] = false;
                m_insertBReturnRoutes[i] = FixedRoutes.SILENCE;
                m_mainOutputDelaySamps[i] = 0;
                m_mainOutputTrims[i] = 0f;
            }

            // There is one left and one right folddown trim per main leg, and both start at zero.
            for (int i = 0; i < NumMainElements; ++ i)
            {
                m_folddownTrimL[i] = 0f;
                m_folddownTrimR[i] = 0f;
            }

            m_calibrateSourceRoute = FixedRoutes.SILENCE;
            m_mainInputSelect = InputSelect.NoIp;

            m_stereoToMainOn = false;
            m_insertAIn = false;
            m_altToMainOn = false;
            m_insertBIn = false;
        }
        private void initStereoFolddown()
        {
            m_AltStereoReturnEnable = false;
            m_stereoInvertLeft = false;
            m_stereoLRReverse = false;
            m_stereoMonoOn = false;
            // The chained assignment gives both the mono source and the mono destination the value
            // LR.
            m_stereoMonoFrom = m_stereoMonoTo = StereoLegChoice.LR;
        }
        private void initAFL()
        {
            for (int i = 0; i < NumAFLElements; ++i)
            {
                m_AFLInputRoutes[i] = FixedRoutes.SILENCE;
                m_AFLInputTrims[i] = 0f;
            }
        }
        private void initPFLAndAlt()
        {
            // Resets both PFL entries: the input route, the monitor input route, the trim and the
            // output level.
            for (int i = 0; i < NumPFLElements; ++i)
            {
                m_PFLInputRoutes[i] = FixedRoutes.SILENCE;
                m_PFLInputTrims[i] = 0f;
                m_PFLMonitorInputRoutes[i] = FixedRoutes.SILENCE;
                m_PFLOutputLevels[i] = 0f;
            }

            m_PFLInputSelect = InputSelect.NoIp;
            m_PFLMono = false;
        }
        /// <summary>
        /// Resets the two alternate-output entries (stereo return route, input route, both tone
        /// flags and trim) and then the alt selection and switches.
        /// </summary>
        private void initOutput()
        {
            for (int i = 0; i < NumAltElements; ++i)
            {
                m_AltStereoReturnRoutes[i] = FixedRoutes.SILENCE;
                m_AltInputRoutes[i] = FixedRoutes.SILENCE;
                m_switchToneToAlt[i] = false;
                m_toneToAltEnable[i] = false;
                m_AltOutputTrims[i] = 0;
            }

            m_AltInputSelect = InputSelect.NoIp;
            m_AltMono = false;
            m_StereoToAlt = false;
        }

        /// <summary>
        /// This is 40 per section: 12 insert A sends, 12 insert B sends, 12 main outputs, 2 alt
        /// outputs and 2 PFL outputs.
        /// </summary>
        public override int NumOutputs { get { return NumTotalOutputsPerSetion; } }

        /// <summary>
        /// Insert A sends take the first 12 slots of the section's block. A leg outside 0..11
        /// throws ArgumentOutOfRangeException instead of returning a slot in another group.
        /// </summary>
        public int GetInsertASendSlot(int leg)
        {
            if (leg < 0 || leg >= NumMainElements)
                throw new ArgumentOutOfRangeException("leg");
            return StartSlot + leg;
        }

        /// <summary>
        /// Insert B sends follow the A sends, at block offsets 12 to 23; for example, leg 5 maps to
        /// StartSlot + 17.
        /// </summary>
        public int GetInsertBSendSlot(int leg)
        {
            if (leg < 0 || leg >= NumMainElements)
                throw new ArgumentOutOfRangeException("leg");
            return StartSlot + NumMainElements + leg;
        }

        /// <summary>
        /// Main outputs sit at offsets 24 to 35. For section 1, leg 3, the slot is
        /// MONITOR_SECTION_START_SLOT + 40 + 24 + 3, which is the start slot + 67.
        /// </summary>
        public int GetMainOutputSlot(int leg)
        {
            if (leg < 0 || leg >= NumMainElements)
                throw new ArgumentOutOfRangeException("leg");
            return StartSlot + MAIN_OUTPUT_OFFSET + leg;
        }

        /// <summary>
        /// Only legs 0 and 1 are valid here, because NumAltElements is 2. They map to offsets 36
        /// and 37.
        /// </summary>
        public int GetAltOutputSlot(int leg)
        {
            if (leg < 0 || leg >= NumAltElements)
                throw new ArgumentOutOfRangeException("leg");
            return StartSlot + ALT_OUTPUT_OFFSET + leg;
        }

        /// <summary>
        /// The two PFL outputs close the block at offsets 38 and 39, and leg 2 and above throw.
        /// </summary>
        public int GetPFLOutputSlot(int leg)
        {
            if (leg < 0 || leg >= NumPFLElements)
                throw new ArgumentOutOfRangeException("leg");
            return StartSlot + PFL_OUTPUT_OFFSET + leg;
        }

        /// <summary>
        /// Section n starts n × 40 slots after MONITOR_SECTION_START_SLOT. Because the blocks are
        /// contiguous and equal in size, neighbouring sections never share a slot; section 2 begins
        /// at the start slot + 80.
        /// </summary>
        private int StartSlot { get { return FixedRoutes.MONITOR_SECTION_START_SLOT + m_num * NumTotalOutputsPerSetion; } }

        public override int NumInputs { get { return NUM_INPUT_SLOTS; } }

        /******************************************************************************************************/
        /*                  Message Methods                                                                   */
        /******************************************************************************************************/
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // One message carries the whole section state. The receiver parses the fields in
                // exactly this order, and each array length follows from the element counts, so
                // adding, removing or reordering a line changes the layout the engine expects.
                TxMessage msg = TxMessage.Allocate(MSG_ID_BASE, 1024);

                msg.AddInt(Num);

                // The main-leg group comes first: leg count, routes, trims, selection, insert A,
                // the main feeds, the calibrate route, the tone flags, insert B, delays and output
                // trims.
                msg.AddInt(m_mainNumInputLegs);
                msg.AddIntArray(m_mainInputRoutes);
                msg.AddFloatArray(m_mainInputTrims);
                msg.AddInt((int)m_mainInputSelect);
                msg.AddIntArray(m_insertAReturnRoutes);
                msg.AddBool(m_insertAIn);
                msg.AddBool(m_stereoToMainOn);
                msg.AddBool(m_altToMainOn);
                msg.AddInt(m_calibrateSourceRoute);
                msg.AddBoolArray(m_switchToneToMain);
                msg.AddBoolArray(m_toneToMainEnable);
                msg.AddIntArray(m_insertBReturnRoutes);
                msg.AddBool(m_insertBIn);
                msg.AddUIntArray(m_mainOutputDelaySamps);
                msg.AddFloatArray(m_mainOutputTrims);

                // The folddown trims follow the main group and come before the AFL, PFL, stereo
                // and alt groups.
                msg.AddFloatArray(m_folddownTrimL);
                msg.AddFloatArray(m_folddownTrimR);

                msg.AddIntArray(m_AFLInputRoutes);
                msg.AddFloatArray(m_AFLInputTrims);

                msg.AddIntArray(m_PFLInputRoutes);
                msg.AddFloatArray(m_PFLInputTrims);
                msg.AddIntArray(m_PFLMonitorInputRoutes);
                msg.AddInt((int)m_PFLInputSelect);
                msg.AddBool(m_PFLMono);
                msg.AddFloatArray(m_PFLOutputLevels);

                msg.AddIntArray(m_AltStereoReturnRoutes);
                msg.AddBool(m_AltStereoReturnEnable);
                msg.AddBool(m_stereoInvertLeft);
                msg.AddBool(m_stereoLRReverse);
                msg.AddBool(m_stereoMonoOn);
                // The stereo mono source and destination are sent here as unsigned values from 0
                // to 2.
                msg.AddUInt((uint)m_stereoMonoFrom);
                msg.AddUInt((uint)m_stereoMonoTo);

                msg.AddIntArray(m_AltInputRoutes);
                msg.AddInt((int)m_AltInputSelect);
                msg.AddBool(m_AltMono);
                msg.AddBool(m_StereoToAlt);
                msg.AddBoolArray(m_switchToneToAlt);
                msg.AddBoolArray(m_toneToAltEnable);
                msg.AddFloatArray(m_AltOutputTrims);

                connectionsForResend.SendMessage(msg, false); 
            }
        }

        /// <summary>
        /// The leg count is sent under +84 and checked under +87's neighbour +85. The calibrate
        /// route and folddown trims also use IDs from 84 upward.
        /// </summary>
        public void SetMainLegCount(int count) { lock (m_lock) { m_mainNumInputLegs = count; SendIntMessage(MSG_ID_BASE + 84, m_mainNumInputLegs); } }
        /// <summary>
        /// The index is not range-checked here. An out-of-range input throws
        /// IndexOutOfRangeException at the array store, before any message is sent, and the lock
        /// statement still releases m_lock.
        /// </summary>
        public void SetMainInputRoute(int input, int route) { lock (m_lock) { m_mainInputRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 2, input, m_mainInputRoutes[input]); } }
        public void SetMainInputTrim(int input, float gain) { lock (m_lock) { m_mainInputTrims[input] = gain; SendIntFloatMessage(MSG_ID_BASE + 4, input, m_mainInputTrims[input]); } }
        /// <summary>
        /// This is a write-only property. The current selection is only visible through
        /// ResendMessages and Check.
        /// </summary>
        public InputSelect SetMainInputSelect { set { lock (m_lock) { m_mainInputSelect = value; SendIntMessage(MSG_ID_BASE + 6, (int)m_mainInputSelect); } } }
        public void SetInsertAReturnRoute(int input, int route) { lock (m_lock) { m_insertAReturnRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 8, input, m_insertAReturnRoutes[input]); } }
        public bool SetInsertAIn { set { lock (m_lock) { m_insertAIn = value; SendBoolMessage(MSG_ID_BASE + 10, m_insertAIn); } } }
        public bool StereoToMainOn { set { lock (m_lock) { m_stereoToMainOn = value; SendBoolMessage(MSG_ID_BASE + 12, m_stereoToMainOn); } } }
        public bool SetAltToMainOn { set { lock (m_lock) { m_altToMainOn = value; SendBoolMessage(MSG_ID_BASE + 14, m_altToMainOn); } } }
        /// <summary>
        /// A single route sent under +86 and read back by CheckMain under +87.
        /// </summary>
        public void SetCalibrateSourceRoute(int route) { lock (m_lock) { m_calibrateSourceRoute = route; SendIntMessage(MSG_ID_BASE + 86, m_calibrateSourceRoute); } }
        public void SetSwitchToneToMain(int input, bool enable) { lock (m_lock) { m_switchToneToMain[input] = enable; SendIntBoolMessage(MSG_ID_BASE + 18, input, m_switchToneToMain[input]);} }
        public void SetToneToMainEnable(int input, bool enable) { lock (m_lock) { m_toneToMainEnable[input] = enable; SendIntBoolMessage(MSG_ID_BASE + 20, input, m_toneToMainEnable[input]); } }
        public void SetInsertBReturnRoute(int input, int route) { lock (m_lock) { m_insertBReturnRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 22, input, m_insertBReturnRoutes[input]); } }
        public bool SetInsertBIn { set { lock (m_lock) { m_insertBIn = value; SendBoolMessage(MSG_ID_BASE + 24, m_insertBIn); } } }
        /// <summary>
        /// The delay is stored and sent as uint, so negative delays cannot be expressed.
        /// ResendMessages sends the whole array as uints.
        /// </summary>
        public void SetMainOutputDelay(int output, uint delay) { lock (m_lock) { m_mainOutputDelaySamps[output] = delay; SendIntUIntMessage(MSG_ID_BASE + 26, output, m_mainOutputDelaySamps[output]); } }
        /// <summary>
        /// Missing entries are padded with zero and extra entries are ignored. With 8 gains, legs 8
        /// to 11 get 0f. The full 12-element array then goes out in one message. A null array
        /// throws on .Length before anything changes.
        /// </summary>
        public void SetMainOutputTrims(float[] gains) { lock (m_lock) { for (int i = 0; i < NumMainElements; ++i) m_mainOutputTrims[i] = i < gains.Length ? gains[i] : 0f; SendFloatArrayMessage(MSG_ID_BASE + 28, m_mainOutputTrims); } }
        /// <summary>
        /// Both arrays are padded or truncated to 12 entries in the same way, and then two
        /// whole-array messages are sent: left under +88 and right under +90.
        /// </summary>
        public void SetFolddownTrims(float[] folddownL, float[] folddownR) { lock (m_lock) { for (int i = 0; i < NumMainElements; ++i) { m_folddownTrimL[i] = i < folddownL.Length ? folddownL[i] : 0f; m_folddownTrimR[i] = i < folddownR.Length ? folddownR[i] : 0f; } SendFloatArrayMessage(MSG_ID_BASE + 88, m_folddownTrimL); SendFloatArrayMessage(MSG_ID_BASE + 90, m_folddownTrimR); } }
        /// <summary>
        /// The alt stereo return routes are set here, but Check compares them inside CheckAlt under
        /// +49.
        /// </summary>
        public void SetAltStereoReturnRoute(int input, int route) { lock (m_lock) { m_AltStereoReturnRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 48, input, m_AltStereoReturnRoutes[input]); } }
        public bool SetAltStereoReturnEnable { set { lock (m_lock) { m_AltStereoReturnEnable = value; SendBoolMessage(MSG_ID_BASE + 50, m_AltStereoReturnEnable); } } }
        public bool SetStereoInvertLeft { set { lock (m_lock) { m_stereoInvertLeft = value; SendBoolMessage(MSG_ID_BASE + 52, m_stereoInvertLeft); } } }
        public bool SetStereoLRReverse { set { lock (m_lock) { m_stereoLRReverse = value; SendBoolMessage(MSG_ID_BASE + 54, m_stereoLRReverse); } } }
        public bool SetStereoMonoEnable { set { lock (m_lock) { m_stereoMonoOn = value; SendBoolMessage(MSG_ID_BASE + 56, m_stereoMonoOn); } } }
        public StereoLegChoice SetStereoMonoFrom { set { lock (m_lock) { m_stereoMonoFrom = value; SendIntMessage(MSG_ID_BASE + 58, (int)m_stereoMonoFrom); } } }
        public StereoLegChoice SetStereoMonoTo { set { lock (m_lock) { m_stereoMonoTo = value; SendIntMessage(MSG_ID_BASE + 60, (int)m_stereoMonoTo); } } }

        /// <summary>
        /// The AFL, PFL and alt per-index setters follow the same store-then-send pattern as the
        /// main legs. Their indices are bounded by their own array sizes: 12 for AFL, 2 for PFL and
        /// alt.
        /// </summary>
        public void SetAFLInputRoute(int input, int route) { lock (m_lock) { m_AFLInputRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 30, input, m_AFLInputRoutes[input]); } }
        public void SetAFLInputTrim(int input, float gain) { lock (m_lock) { m_AFLInputTrims[input] = gain; SendIntFloatMessage(MSG_ID_BASE + 32, input, m_AFLInputTrims[input]); } }
        public void SetAltInputRoute(int input, int route) { lock (m_lock) { m_AltInputRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 62, input, m_AltInputRoutes[input]); } }
        public void SetPFLInputRoute(int input, int route) { lock (m_lock) { m_PFLInputRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 34, input, m_PFLInputRoutes[input]); } }
        public void SetPFLInputTrim(int input, float gain) { lock (m_lock) { m_PFLInputTrims[input] = gain; SendIntFloatMessage(MSG_ID_BASE + 36, input, m_PFLInputTrims[input]); } }
        public InputSelect SetPFLInputSelect { set { lock (m_lock) { m_PFLInputSelect = value; SendIntMessage(MSG_ID_BASE + 40, (int)m_PFLInputSelect); } } }
        public void SetPFLMonitorInputRoute(int input, int route) { lock (m_lock) { m_PFLMonitorInputRoutes[input] = route; SendIntIntMessage(MSG_ID_BASE + 38, input, m_PFLMonitorInputRoutes[input]); } }
        public bool SetPFLMono { set { lock (m_lock) { m_PFLMono = value; SendBoolMessage(MSG_ID_BASE + 42, m_PFLMono); } } }
        /// <summary>
        /// This sets one of the two PFL output levels per call, using an (index, value) message
        /// under +44.
        /// </summary>
        public void SetPFLOutputLevel(int output, float gain) { lock (m_lock) { m_PFLOutputLevels[output] = gain; SendIntFloatMessage(MSG_ID_BASE + 44, output, m_PFLOutputLevels[output]); } }
        public InputSelect SetAltInputSelect { set { lock (m_lock) { m_AltInputSelect = value; SendIntMessage(MSG_ID_BASE + 64, (int)m_AltInputSelect); } } }
        public bool SetAltMono { set { lock (m_lock) { m_AltMono = value; SendBoolMessage(MSG_ID_BASE + 66, m_AltMono); } } }
        public bool SetStereoToAlt { set { lock (m_lock) { m_StereoToAlt = value; SendBoolMessage(MSG_ID_BASE + 68, m_StereoToAlt); } } }
        public void SetSwitchToneToAlt(int input, bool enable) { lock (m_lock) { m_switchToneToAlt[input] = enable; SendIntBoolMessage(MSG_ID_BASE + 72, input, m_switchToneToAlt[input]); } }
        public void SetToneToAltEnable(int input, bool mute) { lock (m_lock) { m_toneToAltEnable[input] = mute; SendIntBoolMessage(MSG_ID_BASE + 74, input, m_toneToAltEnable[input]); } }
        /// <summary>
        /// gains must hold at least two entries. Unlike the main trims, each entry is sent as its
        /// own indexed message under +82. If the array has a single entry, entry 0 is stored and
        /// sent before the second access throws.
        /// </summary>
        public void SetAltOutputTrims(float[] gains) { lock (m_lock) { for (int i = 0; i < NumAltElements; ++i) { m_AltOutputTrims[i] = gains[i]; SendIntFloatMessage(MSG_ID_BASE + 82, i, m_AltOutputTrims[i]); } } }
        /******************************************************************************************************/
        /*                  Test Methods                                                                      */
        /******************************************************************************************************/
        public override bool Check(Connection connection)
        {
            // Each group check is called before `&& ok`, so every group is compared even after a
            // mismatch, and the result is true only if all five groups match.
            bool ok = CheckMain(connection);
            ok = CheckAFL(connection) && ok;
            ok = CheckPFl(connection) && ok;
            ok = CheckStereoFolddown(connection) && ok;
            ok = CheckAlt(connection) && ok;

            return ok;
        }

        /// <summary>
        /// Each check ID is one above its setter's ID, for example route +2 → +3 and leg count +84
        /// → +85. The returned value for that ID is compared with the cached field.
        /// </summary>
        private bool CheckMain(Connection connection)
        {
            bool ok = CheckInt(connection, MSG_ID_BASE + 85, "monitor section main leg count", m_mainNumInputLegs);
            ok = CheckIntArray(connection, MSG_ID_BASE + 3, "monitor section main input route", m_mainInputRoutes) && ok;
            ok = CheckFloatArray(connection, MSG_ID_BASE + 5, "monitor section main input trim", m_mainInputTrims) && ok;
            ok = CheckInt(connection, MSG_ID_BASE + 7, "monitor section main input select", (int)m_mainInputSelect) && ok;
            ok = CheckIntArray(connection, MSG_ID_BASE + 9, "monitor section insert a return route", m_insertAReturnRoutes) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 11, "monitor section insert a in", m_insertAIn) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 13, "monitor section stereo to main", m_stereoToMainOn) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 15, "monitor section alt to main", m_altToMainOn) && ok;
            ok = CheckBoolArray(connection, MSG_ID_BASE + 19, "monitor section tone to main enable", m_switchToneToMain) && ok;
            ok = CheckBoolArray(connection, MSG_ID_BASE + 21, "monitor section tone to main mute", m_toneToMainEnable) && ok;
            ok = CheckIntArray(connection, MSG_ID_BASE + 23, "monitor section insert b return route", m_insertBReturnRoutes) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 25, "monitor section insert b in", m_insertBIn) && ok;
            ok = CheckUIntArray(connection, MSG_ID_BASE + 27, "monitor section output delay", m_mainOutputDelaySamps) && ok;
            ok = CheckFloatArray(connection, MSG_ID_BASE + 29, "monitor section output trim", m_mainOutputTrims) && ok;
            ok = CheckInt(connection, MSG_ID_BASE + 87, "monitor section calibrate route", m_calibrateSourceRoute) && ok;
            ok = CheckFloatArray(connection, MSG_ID_BASE + 89, "monitor section folddown trim l", m_folddownTrimL) && ok;
            ok = CheckFloatArray(connection, MSG_ID_BASE + 91, "monitor section folddown trim r", m_folddownTrimR) && ok;

            return ok;
        }
        /// <summary>
        /// Checks the folddown switches and the mono source and destination as ints under +51 to
        /// +61. The alt stereo return flag is checked here too.
        /// </summary>
        private bool CheckStereoFolddown(Connection connection)
        {
            bool ok = CheckBool(connection, MSG_ID_BASE + 51, "monitor section stereo return enable", m_AltStereoReturnEnable);
            ok = CheckBool(connection, MSG_ID_BASE + 53, "monitor section stereo invert left", m_stereoInvertLeft) &&  ok;
            ok = CheckBool(connection, MSG_ID_BASE + 55, "monitor section stereo lr reverse", m_stereoLRReverse) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 57, "monitor section stereo mono state", m_stereoMonoOn) && ok;
            ok = CheckInt(connection, MSG_ID_BASE + 59, "monitor section stereo mono from", (int)m_stereoMonoFrom) && ok;
            ok = CheckInt(connection, MSG_ID_BASE + 61, "monitor section stereo mono to", (int)m_stereoMonoTo) && ok;

            return ok;
        }
        private bool CheckAFL(Connection connection)
        {
            bool ok = CheckIntArray(connection, MSG_ID_BASE + 31, "monitor section afl input route", m_AFLInputRoutes);
            ok = CheckFloatArray(connection, MSG_ID_BASE + 33, "monitor section afl input trim", m_AFLInputTrims) && ok;
            return ok;
        }
        private bool CheckPFl(Connection connection)
        {
            bool ok = CheckIntArray(connection, MSG_ID_BASE + 35, "monitor section pfl input route", m_PFLInputRoutes);
            ok = CheckFloatArray(connection, MSG_ID_BASE + 37, "monitor section pfl input trim", m_PFLInputTrims) && ok;
            ok = CheckIntArray(connection, MSG_ID_BASE + 39, "monitor section pfl monitor input route", m_PFLMonitorInputRoutes) && ok;
            ok = CheckInt(connection, MSG_ID_BASE + 41, "monitor section pfl input select", (int)m_PFLInputSelect) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 43, "monitor section pfl mono", m_PFLMono) && ok;
            ok = CheckFloatArray(connection, MSG_ID_BASE + 45, "monitor section pfl output level", m_PFLOutputLevels) && ok;

            return ok;
        }
        /// <summary>
        /// The alt stereo return routes set under +48 are compared here under +49, after the alt
        /// output trims (+83).
        /// </summary>
        private bool CheckAlt(Connection connection)
        {
            bool ok = CheckIntArray(connection, MSG_ID_BASE + 63, "monitor section alt monitor input route", m_AltInputRoutes);
            ok = CheckInt(connection, MSG_ID_BASE + 65, "monitor section alt input select", (int)m_AltInputSelect) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 67, "monitor section alt mono", m_AltMono) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 69, "monitor section stereo to alt", m_StereoToAlt) && ok;
            ok = CheckBoolArray(connection, MSG_ID_BASE + 73, "monitor section tone to alt enable", m_switchToneToAlt) && ok;
            ok = CheckBoolArray(connection, MSG_ID_BASE + 75, "monitor section tone to alt mute", m_toneToAltEnable) && ok;
            ok = CheckFloatArray(connection, MSG_ID_BASE + 83, "monitor section alt output trim", m_AltOutputTrims) && ok;
            ok = CheckIntArray(connection, MSG_ID_BASE + 49, "monitor section alt stereo return", m_AltStereoReturnRoutes) && ok;

            return ok;
        }

        /// <summary>
        /// This is the block layout in slots: insert A sends at 0, insert B sends at 12, main
        /// outputs at 24, alt outputs at 36 and PFL outputs at 38. The total comes to 40, so
        /// changing an element count moves every later group.
        /// </summary>
        private const int INSERT_A_SEND_OFFSET = 0;
        private const int INSERT_B_SEND_OFFSET = NumMainElements;
        private const int MAIN_OUTPUT_OFFSET = NumMainElements * 2;
        private const int ALT_OUTPUT_OFFSET = MAIN_OUTPUT_OFFSET + NumMainElements;
        private const int PFL_OUTPUT_OFFSET = ALT_OUTPUT_OFFSET + NumAltElements;
        /// <summary>
        /// This is 40, and it is used both as the per-section output count and as the stride
        /// between sections in StartSlot.
        /// </summary>
        private const int NumTotalOutputsPerSetion = PFL_OUTPUT_OFFSET + NumPFLElements;

        /// <summary>
        /// This is the number of main legs last set through SetMainLegCount. Init starts it at 0,
        /// and it is sent and checked as a single int.
        /// </summary>
        private int m_mainNumInputLegs;
        private int m_calibrateSourceRoute;
        private InputSelect m_mainInputSelect;
        private bool m_insertAIn;
        private bool m_stereoToMainOn;
        private bool m_altToMainOn;
        private bool m_insertBIn;
        private bool m_AltStereoReturnEnable;
        private bool m_stereoInvertLeft;
        private bool m_stereoLRReverse;
        private bool m_stereoMonoOn;
        private StereoLegChoice m_stereoMonoFrom;
        private StereoLegChoice m_stereoMonoTo;
        private InputSelect m_PFLInputSelect;
        private bool m_PFLMono;
        private InputSelect m_AltInputSelect;
        private bool m_AltMono;
        private bool m_StereoToAlt;

        /// <summary>
        /// The arrays are allocated once at their fixed sizes. Init and the setters only change
        /// their contents, and the whole arrays are written by ResendMessages and compared by
        /// Check.
        /// </summary>
        private readonly int[] m_mainInputRoutes = new int[NumMainElements];
        private readonly float[] m_mainInputTrims = new float[NumMainElements];
        private readonly int[] m_insertAReturnRoutes = new int[NumMainElements];
        private readonly bool[] m_switchToneToMain = new bool[NumMainElements];
        private readonly bool[] m_toneToMainEnable = new bool[NumMainElements];
        private readonly int[] m_insertBReturnRoutes = new int[NumMainElements];
        private readonly uint[] m_mainOutputDelaySamps = new uint[NumMainElements];
        private readonly float[] m_mainOutputTrims = new float[NumMainElements];
        private readonly float[] m_folddownTrimL = new float[NumMainElements];
        private readonly float[] m_folddownTrimR = new float[NumMainElements];
        private readonly int[] m_AFLInputRoutes = new int[NumAFLElements];
        private readonly float[] m_AFLInputTrims = new float[NumAFLElements];
        private readonly int[] m_PFLInputRoutes = new int[NumPFLElements];
        private readonly float[] m_PFLInputTrims = new float[NumPFLElements];
        private readonly int[] m_PFLMonitorInputRoutes = new int[NumPFLElements];
        private readonly float[] m_PFLOutputLevels = new float[NumPFLElements];
        private readonly int[] m_AltInputRoutes = new int[NumAltElements];
        private readonly bool[] m_switchToneToAlt = new bool[NumAltElements];
        private readonly bool[] m_toneToAltEnable = new bool[NumAltElements];
        private readonly float[] m_AltOutputTrims = new float[NumAltElements];
        private readonly int[] m_AltStereoReturnRoutes = new int[NumAltElements];
    }
}
