namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum OutputValidity
    {
        OutputValidUnknown,
        OutputValid,
        OutputInvalid,
        // Valid only while pressed: a reset switch shows its press and falls back.
        Momentary,
        // Not valid, but not shown greyed out.
        NotGreyed,
        // Neither valid nor invalid yet: set on purpose (PassOnPrepareData), unlike the uncollated Unknown.
        Undetermined,
        Simple,
        TwoPress,
        Stateful,
        InvalidStateless,
        TextOnly,
        Digital,
        // A file browser that only asks to confirm a delete (130).
        ConfirmDeleteOnly,
        // Valid, but of a regularity that varies from value to value (190 RegularityIntListViewModel).
        Variable,
        // Other names the callers give the same states.
        // The connectivity functions (038).
        Switch,
        ConnectWithArrayOrByGroup,
        // No output validity applies (138's routing configuration function).
        NotApplicable,
        // The KVM card (109): the firmware functions' optional output, and the screen position
        // functions that send on request only or on every state change.
        OutputOptional,
        OnRequest,
        OnStateChange,
        // The sync card's firmware functions (168), which send nothing back.
        None,
        // A function whose output goes only to the controls of this program, not to panel displays (003).
        InternalOnly,
        // A level's output that is there but muted, or that carries no signal (094's pan width bar draws it at
        // its narrowest).
        Muted,
        NotSignal,
        Enable = OutputValid,
        Unknown = OutputValidUnknown,
        Indifferent = OutputValidUnknown,
        DontCare = OutputValidUnknown,
        Valid = OutputValid,
        Enabled = OutputValid,
        On = OutputValid,
        Defined = OutputValid,
        App = OutputValid,
        DisplayAndApp = OutputValid,
        When_valid = OutputValid,
        Valid_SystemFunctionDependent = OutputValid,
        ValueAndLegendCompulsory = OutputValid,
        Invalid = OutputInvalid,
        Disabled = OutputInvalid,
        Off = OutputInvalid,
        Both = OutputValid,
        Ready = OutputValid,
        Error = OutputInvalid,
        NotReady = OutputValidUnknown,
        LocalDimension = OutputValid,
        NoGrouping = OutputInvalid,
        Undefined = OutputValidUnknown,
        ValueValid = OutputValid,
        Everything = OutputValid,
        Secure = OutputValid,
        ReadOnlyOutput = OutputValid,
        // A function whose device is missing or whose value is not available (101's device functions).
        NoHardware = OutputInvalid,
        Unavailable = OutputInvalid,
        // Valid output as the tiles (162) name it: the LED handlers' local control, the test functions' LED status, a meter's valid output, an encoder LED that follows a valid input, and the test functions' output while testing.
        LocalControl = OutputValid,
        LedStatusOutput = OutputValid,
        Okay = OutputValid,
        Controllable = OutputValid,
        Validating = OutputValid,
        // Not valid, as the application view controller's registration function (003) names it.
        NotValid = OutputInvalid,
        // As the assigner's level and pan views (094) name them: a complete (valid) output, and the undefined
        // state before any output.
        Complete = OutputValid,
        UnderDefined = OutputValidUnknown,
        // The KVM card proxy (110): its KVM command function and GPIO drivers send, its connection
        // function does not.
        Allowed = OutputValid,
        Forbidden = OutputInvalid,
        ANY = OutputValid,
        // Named by the graphics assigner (092).
        DeepReadOnly = 24,
        Int,
        InvalidAlwaysWrite,
        LatchOnly,
        LedSwitch,
        LongTrue,
        Mandatory,
        Number,
        NumberNoRange,
        OnOff,
        Passive,
        Real,
        String,
        WRITE_READ_VALUE,
        NOT_VALID = OutputInvalid,
        OutputOff = OutputInvalid,
        OutputOn = OutputValid,
        Yes = OutputValid,
        // The keyboard and mouse emulation functions (161): a soft key's on/off LED, a mouse scroll.
        Bool = OutputValid,
        Scroll = OutputValid,
        // The DAW control functions (060): output only from functions that receive from the DAW,
        // and any output from the switch notification senders.
        NormalOutputPermitted = OutputValid,
        NotEnabled = OutputInvalid,
        AnyValue = OutputValid,
        // The USB tiles (192): a function whose output is disabled (a latch fed by a tile switch), a
        // prepare that says the control has been disconnected from its function, and one sent while
        // the function resets; Ok as the strip menu wrapper names a valid output.
        OutputDisabled = Disabled,
        Ok = OutputValid,
        Disconnected = WRITE_READ_VALUE + 1,
        Resetting,
        // The shared monitor display (193) draws only once a prepare is flagged good.
        Good = OutputValid,
        // The Dante device functions (179): output while the device is there, none while it is
        // missing; a grouped ownership action display whose slave has output or has none.
        InputOutputAvailable = OutputValid,
        NoInputOutputPresent = NoHardware,
        AcceptingOutput = OutputValid,
        RejectingOutput = OutputInvalid,
        // The audio engine's (013) functions; numbered clear of the aliases above.
        AlwaysWantedAsOutput = 5000,
        InputOutputValidityAny,
        SourceCount,
        Store,
        ValueOnly,
        WhenChanged,
        database,
        // The MADI port's SetDevice function (030), which sends nothing back.
        NoOutput = None,
        // Valid output as the recall protect indicator (196) names it.
        VALID = OutputValid,
        // 196's query mode view model (numbered clear of the values above).
        Remote = 6000,
        // A slave whose parameter is not connected (039's I/O parameters family function).
        NotConnected = 6100,
        // A bool output (017's global redundancy switch).
        BoolValue = OutputValid,
        // A meter that is valid and connected to a source (067's true peak meter).
        VALID_CONNECTED = 6101,
        // The matrix mixer's make-input-visible switch (065).
        Resting = 6500,
        // A channel name whose output is there (132's overview strip shows only then).
        Available = OutputValid,
        // The Dante HC bridge's functions (045): its device name and VTL count displays are sent their values.
        Regularity = OutputValid,
        RegularAndGlobalScope = OutputValid,

        // Named by the front panel's functions (088). Numbered clear of the values above.
        DisplayBaseColour = 8800,
        PressHold = 8801,
        Relative = 8802,
    }
}
